using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// The player's saved data: currency and high score in PlayerPrefs, and whether this is the
    /// player's first session. Lives across scene loads.
    /// </summary>
    public class RGUserDataManager : MonoSingleton<RGUserDataManager>
    {
        protected static readonly string CurrencyKey = "Currency";
        protected static readonly string HighScoreKey = "HighScore";
        protected static readonly string FirstSessionKey = "FirstSession";

        public int DefaultHighscore = 0;

        /// <summary>
        /// True during the first session on this device, decided once in Start.
        /// </summary>
        public bool IsNewUser { get; private set; }

        public int Currency
        {
            get { return PlayerPrefs.GetInt(CurrencyKey, 0); }
            set { PlayerPrefs.SetInt(CurrencyKey, value); }
        }

        /// <summary>
        /// Stored as a string because PlayerPrefs has no 64-bit integer type; DefaultHighscore
        /// until a score is saved.
        /// </summary>
        public long HighScore
        {
            get { return long.Parse(PlayerPrefs.GetString(HighScoreKey, DefaultHighscore.ToString())); }
            set { PlayerPrefs.SetString(HighScoreKey, value.ToString()); }
        }

        public override void Init()
        {
            KeepAcrossScenes();
        }

        protected void Start()
        {
            IsNewUser = PlayerPrefs.GetInt(FirstSessionKey, 1) == 1;
            PlayerPrefs.SetInt(FirstSessionKey, 0);
        }

        /// <summary>
        /// Saves the score if it beats the high score; returns whether it did.
        /// </summary>
        public bool AddNewScore(int score)
        {
            if (score > HighScore)
            {
                HighScore = score;
                return true;
            }
            return false;
        }
    }
}
