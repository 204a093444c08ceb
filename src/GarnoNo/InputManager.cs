using UnityEngine;

namespace GarnoNo
{
    public static class InputManager
    {
        /// <summary>
        /// The screen is held, by a finger or the mouse.
        /// </summary>
        public static bool ScreenTouching
        {
            get { return Input.GetMouseButton(0) || Input.touchCount > 0; }
        }

        /// <summary>
        /// The screen was pressed this frame.
        /// </summary>
        public static bool ScreenTouchDown
        {
            get { return Input.GetMouseButtonDown(0); }
        }
    }
}
