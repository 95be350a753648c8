// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using Microsoft.Xna.Framework;

namespace Zxenlib.GameState
{
    /// <summary>
    /// A screen of the game; MonoGame's DrawableGameComponent gives LoadContent, Update, Draw and
    /// GraphicsDevice.
    /// </summary>
    public class GameState : DrawableGameComponent
    {
        public GameStateManager StateManager { get; private set; }

        public GameState(ZxGame game, GameStateManager manager)
            : base(game)
        {
            StateManager = manager;
        }
    }

    /// <summary>
    /// Holds the current state; ZxGame updates and draws it.
    /// </summary>
    public class GameStateManager
    {
        private GameState _current;

        /// <summary>
        /// The new state becomes current; its first change loads its content.
        /// </summary>
        public void ChangeState(GameState state)
        {
            _current = state;
            // DrawableGameComponent.Initialize calls LoadContent once only.
            state.Initialize();
        }

        internal void Update(GameTime gameTime)
        {
            _current?.Update(gameTime);
        }

        internal void Draw(GameTime gameTime)
        {
            _current?.Draw(gameTime);
        }
    }
}
