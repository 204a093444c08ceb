using System.Collections;
using GarnoNo;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a short comment on screen and hides it again after showTime seconds.
/// </summary>
public class ThrowCommentHandler : MonoSingleton<ThrowCommentHandler>
{
    [SerializeField] private TextMeshProUGUI commentText;
    /// <summary>
    /// One text per ThrowComment, in the enum's order.
    /// </summary>
    [SerializeField] private string[] comments = { "Perfect!" };
    [SerializeField] private float showTime = 1f;

    private Coroutine hideRoutine;

    public override void Init()
    {
        commentText.gameObject.SetActive(false);
    }

    /// <summary>
    /// A non-empty text replaces the comment's own text.
    /// </summary>
    public void CommentThrow(ThrowComment comment, string text)
    {
        commentText.text = string.IsNullOrEmpty(text) ? comments[(int)comment] : text;
        commentText.gameObject.SetActive(true);

        // A new comment restarts the hide timer.
        if (hideRoutine != null)
        {
            StopCoroutine(hideRoutine);
        }

        hideRoutine = StartCoroutine(HideRoutine());
    }

    private IEnumerator HideRoutine()
    {
        yield return new WaitForSeconds(showTime);
        commentText.gameObject.SetActive(false);
        hideRoutine = null;
    }
}
