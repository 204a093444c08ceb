using UnityEngine;

namespace GarnoNo.Haptic
{
    /// <summary>
    /// Plays iOS haptic feedback through the native plugin unless the player turned haptics off.
    /// </summary>
    public class iOSHapticFeedback : MonoSingleton<iOSHapticFeedback>
    {
        public enum iOSFeedbackType
        {
            SelectionChange,
            ImpactLight,
            ImpactMedium,
            ImpactHeavy,
            Success,
            Failure
        }

        private static readonly string DisabledKey = "HapticDisabled";

        public bool IsDisabled
        {
            // Only a stored 1 means off; a missing key reads 0, so haptics start on.
            get { return PlayerPrefs.GetInt(DisabledKey, 0) == 1; }
            set { PlayerPrefs.SetInt(DisabledKey, value ? 1 : 0); }
        }

        public void Trigger(iOSFeedbackType type)
        {
            if (IsDisabled)
            {
                return;
            }
            // The plugin receives the member's name, so renaming a member changes what is sent.
            NativeHaptics.Trigger(type.ToString());
        }
    }
}
