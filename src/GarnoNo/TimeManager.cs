using UnityEngine;

namespace GarnoNo
{
    public static class TimeManager
    {
        /// <summary>
        /// Game time of this frame; stops when the time scale is 0.
        /// </summary>
        public static float DeltaTime
        {
            get { return Time.deltaTime; }
        }

        /// <summary>
        /// Real time of this frame, whatever the time scale.
        /// </summary>
        public static float PlayerDeltaTime
        {
            get { return Time.unscaledDeltaTime; }
        }
    }
}
