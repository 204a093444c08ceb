using System.Collections;
using GarnoNo;
using TMPro;
using UnityEngine;

/// <summary>
/// The end-of-round panel: score and best, the continue offer, then a tap to restart.
/// </summary>
public class EndGameScript : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI bestText;
    [SerializeField] private GameObject newBestMark;
    [SerializeField] private ContinuePanel continuePanel;
    [SerializeField] private TapToRestart tapToRestart;

    /// <summary>
    /// GameManager runs this coroutine, so it goes on after the panel hides itself on a continue.
    /// </summary>
    public IEnumerator ShowEndRoutine(int score, int highScore, bool isNewHighscore, bool canContinue)
    {
        scoreText.text = score.ToString();
        bestText.text = "BEST " + highScore;
        newBestMark.SetActive(isNewHighscore);

        if (canContinue)
        {
            continuePanel.Show();
            while (!continuePanel.IsDecided)
            {
                yield return null;
            }

            if (continuePanel.IsContinued)
            {
                gameObject.SetActive(false);
                GameManager.Instance.ResumeGame();
                yield break;
            }
        }

        GameManager.Instance.EndGame();
        tapToRestart.CommentThrow();

        // Only a press made after the panel shows restarts; a touch held from the crash is no
        // press.
        yield return null;
        while (!InputManager.ScreenTouchDown)
        {
            yield return null;
        }

        GameManager.RestartGame();
    }
}
