/*
 * Switches between three first-run prompt objects. Every public method goes through ShowOnly,
 * which makes each prompt active only if it is the one passed in.
 */
using UnityEngine;

/// <summary>
/// The first-run prompts; at most one of them shows at a time.
/// </summary>
public class Tutorial : MonoBehaviour
{
    [SerializeField] private GameObject tapAndHoldPrompt;
    [SerializeField] private GameObject holdPrompt;
    [SerializeField] private GameObject releasePrompt;

    public void ShowTapAndHold()
    {
        ShowOnly(tapAndHoldPrompt);
    }

    public void ShowHold()
    {
        ShowOnly(holdPrompt);
    }

    public void ShowRelease()
    {
        ShowOnly(releasePrompt);
    }

    public void Hide()
    {
        ShowOnly(null);
    }

    /// <summary>
    /// Passing null, as Hide does, matches no prompt and turns all three off.
    /// </summary>
    private void ShowOnly(GameObject prompt)
    {
        tapAndHoldPrompt.SetActive(prompt == tapAndHoldPrompt);
        holdPrompt.SetActive(prompt == holdPrompt);
        releasePrompt.SetActive(prompt == releasePrompt);
    }
}
