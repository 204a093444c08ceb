using GarnoNo;
using UnityEngine;

/// <summary>
/// Posts scores to and shows the leaderboard of the platform's social service.
/// </summary>
public class GameCenterManager : MonoSingleton<GameCenterManager>
{
    [SerializeField] private string leaderboardId;

    /// <summary>
    /// Scores are only reported while the player is signed in.
    /// </summary>
    public void PostScoreOnLeaderBoard(int score)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }

        Social.ReportScore(score, leaderboardId, success => { });
    }

    /// <summary>
    /// Signs the player in first when needed; the leaderboard shows only once signed in.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
            return;
        }

        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Social.ShowLeaderboardUI();
            }
        });
    }
}
