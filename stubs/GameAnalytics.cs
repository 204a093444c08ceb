// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): prints each progression event.
namespace GameAnalyticsSDK
{
    /// <summary>
    /// Events are only passed as text to StandIn.Driver.Output, not sent to the GameAnalytics
    /// service, and the status enum lacks the SDK's Undefined and Fail.
    /// </summary>
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            StandIn.Driver.Output("GameAnalytics: " + status + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score)
        {
            StandIn.Driver.Output("GameAnalytics: " + status + " " + progression01 + " score " + score);
        }
    }
}
