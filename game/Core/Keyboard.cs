using UnityEngine;

namespace Core
{
    public static class Keyboard
    {
        /// <summary>
        /// Height in screen pixels of the on-screen keyboard; 0 while it is hidden.
        /// </summary>
        public static float GetKeyboardSize()
        {
            if (!TouchScreenKeyboard.visible)
            {
                return 0f;
            }

            return TouchScreenKeyboard.area.height;
        }
    }
}
