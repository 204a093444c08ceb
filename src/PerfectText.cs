using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Flashes the perfect text after a perfect release.
/// </summary>
public class PerfectText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private float showTime = 0.8f;

    /// <summary>
    /// Called as a plain method, so it starts its own coroutine. A new perfect restarts the
    /// timer.
    /// </summary>
    public void ShowRoutine()
    {
        StopAllCoroutines();
        StartCoroutine(ShowAndHide());
    }

    private IEnumerator ShowAndHide()
    {
        text.enabled = true;
        yield return new WaitForSeconds(showTime);
        text.enabled = false;
    }
}
