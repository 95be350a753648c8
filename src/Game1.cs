using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Linq;
using Zxenlib;
using Zxenlib.Graphics;
using LudumDare33.States;
using Zxenlib.UI;
using LudumDare33;

namespace LudumDare33
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game1 : ZxGame
	{
        #region Public Assets

        /// <summary>
        /// The 10pt Game Font.
        /// </summary>
        public static SpriteFont UiFont10;

        /// <summary>
        /// The 14pt Game Font.
        /// </summary>
        public static SpriteFont UiFont14;


        #endregion

        #region Public Properties

        public PlayState PlayState { get; private set; }
        public MainMenu MainMenu { get; private set; }

        public static SFXManager SFXManager { get; private set; }

        #endregion

        #region Private Assets
        UiManager _uiManager;
        Button _startButton;
        Button _htpButton;
        Button _exitButton;
        /// <summary>
        /// go is never assigned in this file.
        /// </summary>
        GameObject go;
        #endregion

        #region Public Methods

		/// <summary> 
        /// The constructor is used to load game parameters only. DO NOT LOAD GAMING ASSETS HERE! The graphicsDevice is not yet availible at this stage.
        /// </summary>
        public Game1()
        {
            // Start the content manager at root directory "Content".
            Content.RootDirectory = "Content";

            // Ensure the static Game Singleton points to this game object.
            Zxenlib.ZxGame.Instance = this;
        }

        #endregion

        #region Protected Methods

        // Inherited from Microsoft.Xna.Framework.Game

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
			_uiManager = new UiManager ();
            // Created here, before LoadContent calls SFXManager.LoadContent, because LoadContent
            // uses this instance.
            SFXManager = new SFXManager();
            // Set the Game Gravitation
            Gravity = new Vector2(0f, 9.8f);

            //Set Mouse Visibility
            IsMouseVisible = true;

            // The 1024x768 back buffer only takes effect after ApplyChanges.
            Graphics.PreferredBackBufferWidth = 1024;
            Graphics.PreferredBackBufferHeight = 768;
            Graphics.ApplyChanges();

            // Initialize the Base Game Object
            base.Initialize();
        }



        /// <summary>
        /// LoadContent will be called once per game and is the place to load all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The sprite batch needs the graphics device, which the constructor does not have yet.
            this.SpriteBatch = new SpriteBatch(this.GraphicsDevice);

            // Load Fonts
            UiFont10 = this.Content.Load<SpriteFont>("UiFont_10");
            UiFont14 = this.Content.Load<SpriteFont>("UiFont_14");

            // Load Sprites
            SpriteManager.Instance.AddAtlas("robot", "robot", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\robot.xml");
            SpriteManager.Instance.AddAtlas("bluebro", "bluebro", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\bluebro.xml");
            SpriteManager.Instance.AddAtlas("redbro", "redbro", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\redbro.xml");
            SpriteManager.Instance.AddAtlas("uiatlas", "uiatlas", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\uiatlas.xml");
            SpriteManager.Instance.AddAtlas("effects", "effects", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\effects.xml");
            SpriteManager.Instance.AddAtlas("worldatlas", "world", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\world.xml");
            SpriteManager.Instance.AddAtlas("buildings", "buildings", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\buildings.xml");
            SpriteManager.Instance.AddAtlas("logo", "logo", ZxGame.GameDirectory + "\\" + this.Content.RootDirectory + "\\logo.xml");

            // Sounds must load before the states are built, since their code may play effects.
            SFXManager.LoadContent();

            //States

            MainMenu = new MainMenu(this, this.StateManager);
            PlayState = new PlayState(this, this.StateManager);
            // Both states are built up front and the game opens on the main menu.
            StateManager.ChangeState(MainMenu);
            base.LoadContent();
        }

        /// <summary>
        /// Called when the game should unload all of its content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Sound resources are released before the base unloads content.
            SFXManager.Dispose();

            base.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The sound manager is updated before the base update runs the state and component
            // updates.
            SFXManager.Update();
            
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Draw the Game
            base.Draw(gameTime);
        }

        #endregion
    }
}
