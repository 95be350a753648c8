/*
 * Runs the wave loop. After a ten-second intermission it spawns eight AI bros near the player and
 * tracks their health until none is alive. It then clears them, levels the player up and restarts
 * the intermission. Update is the per-frame driver: it refreshes the player HUD from the player's
 * StatsComponent and Player cooldown fields, then acts on the _newWave, _waveInProgress and
 * _betweenWaves flags in that order. The constructor runs first, then LoadContent, which spawns
 * the player and builds the bars and labels Update writes to. Once the player is dead, a game-over
 * image appears after a delay, and F4 exits or F5 calls Reset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib;
using Microsoft.Xna.Framework.Input;
using Zxenlib.UI;

namespace LudumDare33
{
    public class GameManager
    {
        #region Bools
        /// <summary>
        /// Initiates a new wave this frame
        /// </summary>
        private bool _newWave;
        /// <summary>
        /// Turns on updates for living bros
        /// </summary>
        private bool _waveInProgress;
        /// <summary>
        /// Causes the game to accumulate delta time to determine whether the wave should
        /// begin
        /// </summary>
        private bool _betweenWaves;
        #endregion

        #region Floats
        /// <summary>
        /// The amount of time the game has waited since the last wave ended
        /// </summary>
        private float _betweenWaveTimer = 0.0f;
        /// <summary>
        /// How long the game should wait between waves
        /// </summary>
        private float _intermissionTime = 10f;
        #endregion

        #region Lists
        /// <summary>
        /// Held all living bros
        /// </summary>
        public List<AiActorComponent> LivingBros;
        /// <summary>
        /// List of all large three HealthBars to display
        /// </summary>
        private ProgressBar _bro1HealthBar;
        private ProgressBar _bro2HealthBar;
        private ProgressBar _bro3HealthBar;
        private ProgressBar _bro4HealthBar;
        private ProgressBar _bro5HealthBar;
        private ProgressBar _bro6HealthBar;
        private ProgressBar _bro7HealthBar;
        private ProgressBar _bro8HealthBar;
        // Store them in one array
        private ProgressBar[] _broBars = new ProgressBar[8];
        /// <summary>
        /// Basic information string for the healthbar
        /// </summary>
        private Label _bro1Label;
        private Label _bro2Label;
        private Label _bro3Label;
        private Label _bro4Label;
        private Label _bro5Label;
        private Label _bro6Label;
        private Label _bro7Label;
        private Label _bro8Label;
        // Store them in an array
        private Label[] _broBarInfo = new Label[8];
        #endregion
        /// <summary>
        /// Resolves the running game through ZxGame.Instance. The as cast yields null when that
        /// instance is not a Game1, so the graphics and camera lookups below rely on it being one.
        /// </summary>
        private Game1 game { get { return ZxGame.Instance as Game1; } }
        private World world { get { return World.Instance; } }
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed manager.
        /// </summary>
        public static GameManager Instance { get; private set; }
        /// <summary>
        /// Zero until the first StartNewWave, and each wave raises it by one. SpawnBro uses it for
        /// the random level range and for the number of health and attack level-ups each bro gets.
        /// </summary>
        public int CurrentWave { get; private set; }
        
        /// <summary>
        /// Player Stuff
        /// </summary>
        public GameObject PlayerObj { get; private set; }
        public Player _player;
        private StatsComponent _playerStats;

        /// <summary>
        /// gameover
        /// </summary>
        private float _gameOverDelayTimer;
        /// <summary>
        /// Seconds the player must stay dead before the game-over image appears and F4 or F5 are
        /// read. _gameOverDelayTimer counts toward it, and only Reset sets that timer back to zero.
        /// </summary>
        private float _gameOverDelay = 7f;
        private bool _isGameOver;

        /// <summary>
        /// player ui
        /// </summary>
        private ProgressBar _playerHealthBar;
        private ProgressBar _meleeIcon;
        private ProgressBar _rangeIcon;
        private ProgressBar _aoeIcon;
        private Label _currentWaveLabel;
        private Label _playerLevel;
        private Label _playerHealthStats;
        private Label _playerAttackStats;
        private Label _intermissionTimerLabel;
        private Image _gameOverImage;


        /// <summary>
        /// Starts in the intermission state with no wave counted, so the first wave begins once
        /// _betweenWaveTimer reaches _intermissionTime (10 s) in Update.
        /// </summary>
        public GameManager()
        {
            _newWave = false;
            _waveInProgress = false;
            _betweenWaves = true;
            LivingBros = new List<AiActorComponent>();
            Instance = this;
            CurrentWave = 0;
        }

        /// <summary>
        /// Must run before the first Update, which dereferences the bars, labels and _playerStats
        /// set up here. SpawnPlayer runs first because the health bar and cooldown icons take their
        /// starting values from the new player's StatsComponent and Player.
        /// </summary>
        public void LoadContent()
        {
            // Rig players up
            SpawnPlayer();

            // UI
            // Gameover
            _gameOverImage = new Image("gameover", "uiatlas");
            // Centers the image on the back buffer: with a 1280-wide buffer and a 400-wide image,
            // X is 640 - 200 = 440, and Y is worked out the same way from the heights.
            _gameOverImage.SetPosition(new Vector2(game.Graphics.PreferredBackBufferWidth / 2 - _gameOverImage.Bounds.Width / 2, game.Graphics.PreferredBackBufferHeight / 2 - _gameOverImage.Bounds.Height / 2));
            _gameOverImage.IsEnabled = false;

            // Player
            _playerHealthBar = new ProgressBar("healthbarbase", "healthbaroverlay", "uiatlas");
            _playerHealthBar.SetPosition(new Vector2(10f, 10f));
            _playerHealthBar.SetSize(new Vector2(game.Graphics.PreferredBackBufferWidth - 20f, 50f));
            _playerHealthBar.BaseValue = _playerStats.Basehealth;
            _playerHealthBar.CurrentValue = _playerStats.CurrentHealth;

            Vector2 iconSize = new Vector2(45f, 45f);
            _meleeIcon = new ProgressBar("meleeicon", "icondimmer", "uiatlas");
            // The melee cooldown is scaled by ten here and in Update, so 0.4 s becomes a base
            // value of 4. The ranged and area icons use their cooldowns in seconds, unscaled.
            _meleeIcon.BaseValue = _player.MeleeCooldown * 10f;
            _meleeIcon.SetPosition(new Vector2(game.Graphics.PreferredBackBufferWidth / 2 - 135f, game.Graphics.PreferredBackBufferHeight / 2 + 150));
            _meleeIcon.SetSize(iconSize);
            _rangeIcon = new ProgressBar("rangeicon", "icondimmer", "uiatlas");
            _rangeIcon.BaseValue = _player.RangeCooldown;
            _rangeIcon.SetPosition(new Vector2(game.Graphics.PreferredBackBufferWidth / 2, game.Graphics.PreferredBackBufferHeight / 2 + 150));
            _rangeIcon.SetSize(iconSize);
            _aoeIcon = new ProgressBar("supericon", "icondimmer", "uiatlas");
            _aoeIcon.BaseValue = _player.AoeCooldown;
            _aoeIcon.SetPosition(new Vector2(game.Graphics.PreferredBackBufferWidth / 2 + 135, game.Graphics.PreferredBackBufferHeight / 2 + 150));
            _aoeIcon.SetSize(iconSize);
            _currentWaveLabel = new Label(Game1.UiFont14, "Current Wave: ");
            _currentWaveLabel.SetPosition(new Vector2(10f, _playerHealthBar.Bounds.Bottom + 10));
            _playerLevel = new Label(Game1.UiFont14, "");
            // The level, health and attack lines stack in 25-pixel steps, starting 150 pixels
            // below the screen's vertical center, on the same row as the cooldown icons.
            _playerLevel.SetPosition(new Vector2(10f, game.Graphics.PreferredBackBufferHeight / 2 + 150));
            _playerHealthStats = new Label(Game1.UiFont14, "");
            _playerHealthStats.SetPosition(new Vector2(10f, game.Graphics.PreferredBackBufferHeight / 2 + 175));
            _playerAttackStats = new Label(Game1.UiFont14, "");
            _playerAttackStats.SetPosition(new Vector2(10f, game.Graphics.PreferredBackBufferHeight / 2 + 200));

            _broBars[0] = _bro1HealthBar;
            _broBars[1] = _bro2HealthBar;
            _broBars[2] = _bro3HealthBar;
            _broBars[3] = _bro4HealthBar;
            _broBars[4] = _bro5HealthBar;
            _broBars[5] = _bro6HealthBar;
            _broBars[6] = _bro7HealthBar;
            _broBars[7] = _bro8HealthBar;

            _broBarInfo[0] = _bro1Label;
            _broBarInfo[1] = _bro2Label;
            _broBarInfo[2] = _bro3Label;
            _broBarInfo[3] = _bro4Label;
            _broBarInfo[4] = _bro5Label;
            _broBarInfo[5] = _bro6Label;
            _broBarInfo[6] = _bro7Label;
            _broBarInfo[7] = _bro8Label;

            // Eight bars and labels are stacked 20 pixels apart from y = 150 and kept hidden until
            // a wave starts. StartNewWave spawns one bro per bar.
            for (int i = 0; i < _broBars.Length; i++)
            {
                _broBars[i] = new ProgressBar("healthbarbase", "healthbaroverlay", "uiatlas");
                _broBars[i].SetSize(new Vector2(50f, 15f));
                _broBars[i].SetPosition(new Vector2(10f, 150 + 20 * i));
                _broBarInfo[i] = new Label(Game1.UiFont10, "");
                // Label X is the bar's X plus one and a half bar widths plus 10. With the bar at X
                // 10 and 50 wide, that is 10 + 75 + 10 = 95.
                _broBarInfo[i].SetPosition(new Vector2(_broBars[i].Bounds.X + _broBars[i].Bounds.Width * 1.5f + 10f, _broBars[i].Position.Y));
                _broBars[i].IsEnabled = false;
                _broBarInfo[i].IsEnabled = false;
            }

            _intermissionTimerLabel = new Label(Game1.UiFont14, "");
            // The label starts empty, so it is centered on the width of a sample two-digit
            // countdown string instead of its real text.
            _intermissionTimerLabel.SetPosition(new Vector2(game.Graphics.PreferredBackBufferWidth / 2 - _intermissionTimerLabel.Font.MeasureString("Next Wave In: 00").X / 2, 100f));
        }

        public void Update(float deltaTime)
        {

            // The three suffixes stay empty during a wave and during the intermission before wave
            // 1. Between later waves they show the level-up and the stat gains reported by
            // _playerStats.
            string playerLevelupHealth = "";
            string playerLevelupAttack = "";
            string levelUpString = "";
            // Update Show stats on levelup!
            if (_betweenWaves && CurrentWave != 0)
            {
                levelUpString = "  LEVEL UP!";
                playerLevelupHealth = " (+" + _playerStats.HealthChangeThisLevel + ")";
                playerLevelupAttack = " (+" + _playerStats.AtkChangeThisLevel + ")";
            }
            // Update UI
            _currentWaveLabel.Text = "Wave: " + CurrentWave;
            _playerLevel.Text = "Current Level: " + _playerStats.CharacterLevel + levelUpString;
            _playerHealthStats.Text = "Health: " + _playerStats.CurrentHealth + " / " + _playerStats.Basehealth + playerLevelupHealth;
            _playerAttackStats.Text = "Attack Power " + _playerStats.BaseAttackPower + playerLevelupAttack;

            _playerHealthBar.BaseValue = _playerStats.Basehealth;
            _playerHealthBar.CurrentValue = _playerStats.CurrentHealth;
            // Each icon value is the remaining cooldown. Just after a melee attack
            // MeleeCooldownTimer is 0, giving (0.4 - 0) * 10 = 4, which falls to 0 as the timer
            // reaches 0.4 s. Player keeps adding to the timer after that, so the value keeps
            // dropping below zero.
            _meleeIcon.CurrentValue = (_player.MeleeCooldown - _player.MeleeCooldownTimer) * 10f;
            _rangeIcon.CurrentValue = _player.RangeCooldown - _player.RangeCooldownTimer;
            _aoeIcon.CurrentValue = _player.AoeCooldown - _player.AoeCooldownTimer;

            // General statements
            if (_newWave)
            {
                StartNewWave();
            }

            if (_waveInProgress)
            {
                // Update all friendly progressbars
                for (int i = 0; i < _broBarInfo.Length; i++)
                {
                    // Indexing assumes LivingBros holds one bro per bar, in bar order.
                    // StartNewWave sets this up by spawning one bro per bar, and ClearDeadBros
                    // empties the list only after _waveInProgress has been turned off.
                    _broBars[i].CurrentValue = LivingBros[i].Stats.CurrentHealth;
                    _broBars[i].BaseValue = LivingBros[i].Stats.Basehealth;
                    if (LivingBros[i].Stats.IsAlive)
                    {
                        if (LivingBros[i].IsMelee)
                        {
                            _broBarInfo[i].Text = "MeleeBro " + i + ": " + LivingBros[i].Stats.CurrentHealth + " / " + LivingBros[i].Stats.Basehealth;
                        }
                        else
                        {
                            _broBarInfo[i].Text = "GunBro " + i + ": " + LivingBros[i].Stats.CurrentHealth + " / " + LivingBros[i].Stats.Basehealth;
                        }
                    }
                    else
                    {
                        // Dead bros stay in LivingBros until the wave ends, so their slot keeps
                        // its bar and shows DEAD.
                        _broBarInfo[i].Text = "DEAD";
                    }
                }

                // End the wave once everyone is dead
                if (!CheckAllBrosAlive())
                {
                    _waveInProgress = false;
                    ClearDeadBros();
                }
                // Check for player death
                if (!_playerStats.IsAlive)
                {
                    _waveInProgress = false;
                }

            }

            if (_betweenWaves)
            {
                // The label shows the remaining time rounded: with 10 s total and 3.4 s elapsed it
                // shows 7 (6.6 rounded). Math.Round rounds exact halves to the even number.
                _betweenWaveTimer += deltaTime;
                _intermissionTimerLabel.IsEnabled = true;
                _intermissionTimerLabel.Text = "Next Wave In: " + Math.Round(_intermissionTime - _betweenWaveTimer);
                if (_betweenWaveTimer >= _intermissionTime)
                {
                    _betweenWaves = false;
                    _newWave = true;
                }
            }
            // Runs every frame while the player is dead. After the delay, ShowGameOver is applied
            // again each frame and F4 and F5 are polled.
            if (!_player.Stats.IsAlive)
            {
                _gameOverDelayTimer += deltaTime;
                if (_gameOverDelayTimer >= _gameOverDelay)
                {
                    ShowGameOver();

                    if (Input.GetKeyDown(Keys.F4))
                    {
                        game.Exit();
                    }
                    if (Input.GetKeyDown(Keys.F5))
                    {
                        Reset();
                    }
                }
            }
            // Lock the player scale
            PlayerObj.Transform.Scale = new Vector2(1f, 1f);
        }

        /// <summary>
        /// Restarts from wave zero. ClearDeadBros destroys any remaining bros and hides their bars,
        /// and the old player object is destroyed and a new one spawned. The timers and flags then
        /// return to the start-of-game intermission.
        /// </summary>
        public void Reset()
        {
            ClearDeadBros();
            GameObject.Destroy(PlayerObj);
            PlayerObj = null;
            SpawnPlayer();
            _gameOverDelayTimer = 0.0f;
            _betweenWaveTimer = 0.0f;
            CurrentWave = 0;
            _gameOverImage.IsEnabled = false;

            _betweenWaves = true;
            _waveInProgress = false;

        }
        /// <summary>
        /// Recenters the image each time it is shown, using the current back buffer size.
        /// </summary>
        private void ShowGameOver()
        {
            _gameOverImage.IsEnabled = true;
            _gameOverImage.SetPosition(new Vector2(game.Graphics.PreferredBackBufferWidth / 2 - _gameOverImage.Bounds.Width / 2, game.Graphics.PreferredBackBufferHeight / 2 - _gameOverImage.Bounds.Height / 2));
        }

        /// <summary>
        /// Besides removing the bros, this starts the next intermission from zero and levels the
        /// player up. Update calls it when a wave is cleared, and Reset calls it on restart.
        /// </summary>
        private void ClearDeadBros()
        {
            // Hide healthbars
            for (int i = 0; i < _broBars.Length; i++)
            {
                _broBars[i].IsEnabled = false;
                _broBarInfo[i].IsEnabled = false;
            }
            // goodbye bros
            foreach (AiActorComponent bro in LivingBros)
            {
                // Each bro is destroyed through its parent GameObject, because the list holds only
                // the AI components.
                GameObject.Destroy(bro.Parent);
            }
            
            LivingBros.Clear();

            _betweenWaves = true;
            _betweenWaveTimer = 0.0f;

            _playerStats.LevelUpCharacter();
        }

        private void SpawnPlayer()
        {
            PlayerObj = GameObject.Create();
            PlayerObj.Name = "Player";
            PlayerObj.Tag = "player";

            // The stats component is added before Player so that Player.Initialize can find it on
            // the object and hook the hit effect to TookDamage.
            _playerStats = new StatsComponent(PlayerObj, 90000, 1000, false);
            _playerStats.InvulnerabilityTime = 0f;
            PlayerObj.AddComponent(_playerStats);

            _player = new Player(PlayerObj);
            PlayerObj.AddComponent(_player);
            
            // X is the middle of the world in pixels. Y is the middle row's pixel height less half
            // the player's height and 2 more pixels, which lifts the player above that row.
            PlayerObj.Transform.Position = new Vector2((world.Width * World.Instance.PixelWidth) / 2, (((world.Height) / 2) * World.Instance.PixelHeight) - (PlayerObj.Transform.Size.Y / 2f) - 2);

            // An existing FollowPlayerComponent on the camera is reused when present, so Reset
            // retargets it to the new player instead of adding a second one.
            FollowPlayerComponent camComp = game.ActiveCamera.Parent.GetComponentOfType<FollowPlayerComponent>();
            if (camComp == null)
            {
                camComp = new FollowPlayerComponent(game.ActiveCamera.Parent);
                game.ActiveCamera.Parent.AddComponent(camComp);
            }
            camComp.player = PlayerObj;
        }

        /// <summary>
        /// SpawnBro appends to LivingBros, so reading LivingBros[i] right after it assumes the list
        /// was empty beforehand, as it is at start-up and after ClearDeadBros. Restoring health
        /// here starts the player at full health on each wave.
        /// </summary>
        private void StartNewWave()
        {
            CurrentWave++;
            for (int i = 0; i < _broBars.Length; i++)
            {
                SpawnBro();
                _broBars[i].IsEnabled = true;
                _broBars[i].BaseValue = LivingBros[i].Stats.Basehealth;
                _broBarInfo[i].IsEnabled = true;
            }
            _intermissionTimerLabel.IsEnabled = false;
            _newWave = false;
            _waveInProgress = true;
            _player.Stats.RestoreHealth();
        }

        /// <summary>
        /// Despite the name, this returns true as soon as any bro is alive. It returns false when
        /// none is, including when the list is empty.
        /// </summary>
        private bool CheckAllBrosAlive()
        {
            foreach (AiActorComponent bro in LivingBros)
            {
                if (bro.Stats.IsAlive)
                {
                    return true;
                }
            }
            return false;
        }
        
        private void SpawnBro()
        {
            bool isMelee = true;
            // Next(0, 11) gives 0 to 10: six even values keep isMelee true and five odd values
            // make it false. Melee is therefore chosen 6 times in 11.
            if (ZxGame.Instance.Random.Next(0, 11) % 2 > 0)
            {
                isMelee = false;
            }

            GameObject bro = GameObject.Create("NEWBRO");
            bro.Tag = "bro";
            bro.AddComponent(new PhysicsComponent(bro, World.Instance));
            AiActorComponent ai = new AiActorComponent(bro, PlayerObj, isMelee);
            bro.AddComponent(ai);
            // Spawn X is random within 300 pixels either side of the player, with both ends
            // clamped between one tile from the left edge and one tile from the right edge. Next
            // excludes the upper end. With 32-pixel tiles, 100 tiles and the player at X 100, the
            // range runs from 32 up to 400. Y is the player's middle row, 1.5 player heights up.
            Vector2 spawnPosition = new Vector2(ZxGame.Instance.Random.Next((int)MathHelper.Clamp(PlayerObj.Transform.Position.X - 300f, World.Instance.PixelWidth, ((World.Instance.Width - 1) * World.Instance.PixelWidth)), (int)MathHelper.Clamp(PlayerObj.Transform.Position.X + 300f, World.Instance.PixelWidth, ((World.Instance.Width - 1) * World.Instance.PixelWidth))), (((world.Height) / 2) * World.Instance.PixelHeight) - (PlayerObj.Transform.Size.Y * 1.5f) - 2);
            bro.Transform.Position = spawnPosition;
            // Next excludes its upper bound, so the base level is drawn from CurrentWave - 5 to
            // CurrentWave + 5 and negative draws become 0. On wave 1 the draw is -4 to 6, so 5 of
            // the 11 values give level 0.
            int bonusLevelUps = MathHelper.Clamp(ZxGame.Instance.Random.Next(CurrentWave - 5, CurrentWave + 6), 0, int.MaxValue);
            ai.Stats.SetLevel(bonusLevelUps);
            // On top of the random level, every bro gets one health and one attack level-up per
            // wave number, so wave-3 bros get three of each.
            for (int i = 0; i < CurrentWave; i++)
            {
                ai.Stats.LevelUpHealth();
                ai.Stats.LevelUpAttack();
            }

            // Health is refilled after the level-ups so that each bro starts at the maximum it has
            // after them.
            ai.Stats.RestoreHealth();

            LivingBros.Add(ai);
        }
    }
}
