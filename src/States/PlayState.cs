/*
 * Runs the main play screen. LoadContent creates the UI manager, the game manager and a 50 by 50
 * world, loads a test level, places buildings across the world's width, then loads game-manager
 * content. Each Update rebuilds the world's collision quadtree from every physics component before
 * the game manager runs. Draw works in passes: world and sprites through the camera transform,
 * then particle systems, then screen-space UI, then a camera-space debug box while tilde is held.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Zxenlib;
using Zxenlib.GameState;
using Zxenlib.Graphics;
using Zxenlib.UI;

namespace LudumDare33.States
{
    public class PlayState : GameState
    {
        private UiManager _uiManager;

        /// <summary>
        /// Every batch in Draw goes through the owning game's SpriteBatch.
        /// </summary>
        private SpriteBatch _sb { get { return game.SpriteBatch; } }
        private Game1 game { get; set; }

        public GameManager GameManager { get; private set; }
        /// <summary>
        /// The world of this gamestate
        /// </summary>
        public World World { get; private set; }

        public PlayState(ZxGame game, GameStateManager manager)
            : base(game, manager)
        {
            // The cast gives null when the game is not a Game1, and then _sb and the camera
            // lookups in Draw fail, so a Game1 must be passed.
            this.game = game as Game1;
        }

        protected override void LoadContent()
        {
            _uiManager = new UiManager();

            GameManager = new GameManager();
            World = new World(50, 50, "worldatlas", 45, 45);
            World.LoadTestLevel();
            // SpawnBuildings sizes its rows from World.Instance.Width, so it follows the world's
            // creation and level load.
            SpawnBuildings();

            GameManager.LoadContent();

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Elapsed seconds as a float, about 0.0167 at 60 frames per second.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Clearing first stops last frame's positions from staying in the tree alongside the
            // reinserted components.
            World.Instance.CollissionQuadTree.Clear();
            foreach (PhysicsComponent comp in PhysicsComponent.PhysicsComponents)
            {
                World.Instance.CollissionQuadTree.Insert(comp);
            }

            GameManager.Update(dt);

            _uiManager.Update(dt);
            base.Update(gameTime);
        }


        private void SpawnBuildings()
        {
            int pixelwidth = World.Instance.Width * World.PixelWidth;
            // Roughly one building slot per 213 pixels; three slots are dropped. A world narrower
            // than 4*213 pixels makes buildingCount zero or less, and at exactly zero the division
            // below throws.
            int buildingCount = pixelwidth / 213;
            buildingCount -= 3;
            for (int i = 0; i < buildingCount; i++)
            {
                // Spacing is integer division: 2250 px with buildingCount 7 gives 321 px steps, each
                // building offset 106 px, near half a 213 slot. Random.Next(0,3) picks type 0, 1 or 2.
                Building.BuildingFactory(new Vector2((pixelwidth / buildingCount * i) + 106, 0),ZxGame.Instance.Random.Next(0,3));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            _sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,null,null,game.ActiveCamera.GetTransformation(GraphicsDevice));
            World.Draw(gameTime,_sb);
            SpriteManager.Instance.Draw(_sb);
            _sb.End();
            // These draw after End, with no batch open on the shared SpriteBatch.
            foreach (var comp in Zxenlib.ParticleSystem.ParticleSystem.AllParticleSystems)
            {
                comp.Draw(_sb);
            }

            // No transform, so the UI stays fixed to the screen.
            _sb.Begin();
            _uiManager.Draw(_sb);
            _sb.End();

            _sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, null, game.ActiveCamera.GetTransformation(GraphicsDevice));
            if (Input.GetKey(Keys.OemTilde))
            {
                // Only the left and top edges grow by 2: bounds 10,20,16,32 give a box spanning x
                // 8 to 26, so the right edge stays at 26.
                Zxenlib.Graphics.Primitives.DrawBox(_sb,
                    new Rectangle(GameManager.Instance.PlayerObj.Transform.Bounds.X - 2,
                        GameManager.Instance.PlayerObj.Transform.Bounds.Y - 2,
                        GameManager.Instance.PlayerObj.Transform.Bounds.Width + 2,
                        GameManager.Instance.PlayerObj.Transform.Bounds.Height + 2),Color.Red,2);
            }
            _sb.End();

            base.Draw(gameTime);
        }
    }
}
