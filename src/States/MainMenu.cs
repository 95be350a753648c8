/*
 * Shows the title screen: a column of start, how-to-play and exit buttons under a logo, plus a
 * controls text that the how-to-play button shows and hides. LoadContent creates the controls and
 * their click delegates and then calls the base LoadContent. Update advances the UiManager by the
 * frame's seconds, and Draw renders it inside its own SpriteBatch Begin/End pair before the base
 * draw. Starting the game clears the UI and the object manager and switches the state manager to
 * the game's PlayState.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zxenlib;
using Zxenlib.GameState;
using Zxenlib.UI;

namespace LudumDare33.States
{
    /// <summary>
    /// The main menu.
    /// </summary>
    public class MainMenu : GameState
    {
        UiManager _uiManager;
        Button _startButton;
        Button _htpButton;
        Button _exitButton;
        Label _howToPlay;
        Image _logo;

        /// <summary>
        /// This is read through game each time, so it is always the Game1's current SpriteBatch.
        /// </summary>
        SpriteBatch sb => game.SpriteBatch;
        Game1 game { get; set; }

        #region Constructors
        /// <summary>
        /// Should only ever called from a class which inherits from
        /// GameStateManager - which is probably also you.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="manager"></param>
        public MainMenu(ZxGame game, GameStateManager manager)
            : base(game, manager)
        {
            _uiManager = new UiManager();
            // The as-cast gives null for any ZxGame that is not a Game1, and the sb property and
            // the start and exit delegates all go through this property.
            this.game = game as Game1;
        }
        #endregion Constructors

        #region Methods - Public

        protected override void LoadContent()
        {
            //setting controls
            _howToPlay = new Label(Game1.UiFont10, "");
            // The label stays hidden until the how-to-play button toggles it, and its text is only
            // filled on the first click.
            _howToPlay.IsEnabled = false;
            _startButton = new Button("startbutton", "hoverstartbutton");
            // Centers the start button as half the back-buffer size minus half the button size;
            // for a 1280x720 buffer and a 200x50 button it lands at (540, 335).
            _startButton.Position = new Vector2(ZxGame.Instance.Graphics.PreferredBackBufferWidth / 2 - _startButton.Size.X / 2,
                                                ZxGame.Instance.Graphics.PreferredBackBufferHeight  / 2 - _startButton.Size.Y / 2);
            _startButton.D = delegate (Button d)
            {
                _uiManager.Clear();
                ObjectManager.Instance.RemoveAllObjects(false);
                StateManager.ChangeState(game.PlayState);
            };

            _htpButton = new Button("howtoplaybutton", "hoverhowtoplaybutton");
            // The horizontal position uses the start button's width, so all three buttons share
            // its left edge. Each later button sits one how-to-play button height plus 5 pixels
            // below the previous one.
            _htpButton.Position = new Vector2(
                ZxGame.Instance.Graphics.PreferredBackBufferWidth / 2 - _startButton.Size.X / 2,
                ZxGame.Instance.Graphics.PreferredBackBufferHeight / 2 - _startButton.Size.Y / 2 + _htpButton.Size.Y + 5);
            _htpButton.D = delegate (Button d)
            {
                // Each click flips visibility and rewrites the same position and text, so repeated
                // clicks just show and hide the label.
                _howToPlay.IsEnabled = !_howToPlay.IsEnabled;
                _howToPlay.SetPosition(new Vector2(5, 200));
                _howToPlay.Text = "Controls:\n" +
                                  "---------\n" +
                                  "Left Arrow Key => Move robot left.\n" +
                                  "Right Arrow Key => Move robot right.\n" +
                                  "A key => Melee Attack\n" +
                                  "S key => Ranged Attack\n" +
                                  "D key => Super Weapon Attack\n\n" +
                                  "Gameplay:\n" +
                                  "---------\n" +
                                  "Your goal is to defeat the bros!\n\n" +
                                  "You are the boss fight on their\n" +
                                  "quest for more beer and weights!\n\n" +
                                  "Each wave, 8 bros will spawn,\n" +
                                  "kill them all to progress to the\n" +
                                  "next wave. Between each wave, you\n" +
                                  "will gain a level, which will increase\n" +
                                  "your Attack Power and Health. \n" +
                                  "Your health bar is across the \n" +
                                  "top of the screen. \n\n" +
                                  "The bros' health bars are on the left.\n\n" +
                                  "Your health is regenerated every\n" +
                                  "other wave. Good luck!\n";
            };

            _exitButton = new Button("exitbutton", "hoverexitbutton");
            _exitButton.Position = new Vector2(
                ZxGame.Instance.Graphics.PreferredBackBufferWidth / 2 - _startButton.Size.X / 2,
                ZxGame.Instance.Graphics.PreferredBackBufferHeight / 2 - _startButton.Size.Y / 2 + (_htpButton.Size.Y * 2) + 10);
            _exitButton.D = delegate (Button d)
            {
                game.Exit();
            };

            _logo = new Image("logo", "logo");
            // The logo's left edge is 450 pixels left of the buffer's center and 20 pixels from
            // the top.
            _logo.SetPosition(new Vector2(ZxGame.Instance.Graphics.PreferredBackBufferWidth / 2 - 450, 20));

            base.LoadContent();
        }

        /// <summary>
        /// Update the game state
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The UI is advanced by the elapsed seconds as a float, after the base state update.
            _uiManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Draw the game state.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            sb.Begin();
            _uiManager.Draw(sb);
            sb.End();
            base.Draw(gameTime);


        }
        #endregion
    }

}
