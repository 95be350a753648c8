// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib.GameState;

namespace Zxenlib
{
    /// <summary>
    /// The base game: owns the graphics, the state manager, the camera and the object updates.
    /// </summary>
    public class ZxGame : Game
    {
        public static ZxGame Instance { get; set; }

        /// <summary>
        /// The folder of the running program.
        /// </summary>
        public static string GameDirectory => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public GraphicsDeviceManager Graphics { get; private set; }
        public SpriteBatch SpriteBatch { get; set; }
        public GameStateManager StateManager { get; private set; }
        /// <summary>
        /// In m/s^2; physics and particles scale it to pixels.
        /// </summary>
        public Vector2 Gravity { get; set; }
        public Camera2D ActiveCamera { get; private set; }
        public Random Random { get; private set; }

        public ZxGame()
        {
            Graphics = new GraphicsDeviceManager(this);
            Random = new Random();
            StateManager = new GameStateManager();
        }

        /// <summary>
        /// The camera exists before base.Initialize, which calls LoadContent.
        /// </summary>
        protected override void Initialize()
        {
            GameObject camera = GameObject.Create("Camera");
            ActiveCamera = new Camera2D(camera);
            camera.AddComponent(ActiveCamera);
            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            Input.Refresh();
            StateManager.Update(gameTime);
            ObjectManager.Instance.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            StateManager.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
