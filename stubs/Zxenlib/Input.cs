// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using Microsoft.Xna.Framework.Input;

namespace Zxenlib
{
    /// <summary>
    /// Keyboard state, refreshed once a frame by ZxGame.
    /// </summary>
    public static class Input
    {
        private static KeyboardState _current;
        private static KeyboardState _previous;

        internal static void Refresh()
        {
            _previous = _current;
            _current = Keyboard.GetState();
        }

        /// <summary>
        /// True while the key is held.
        /// </summary>
        public static bool GetKey(Keys key)
        {
            return _current.IsKeyDown(key);
        }

        /// <summary>
        /// True on the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(Keys key)
        {
            return _current.IsKeyDown(key) && !_previous.IsKeyDown(key);
        }
    }
}
