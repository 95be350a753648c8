/*
 * Loads and plays the game's music and sound effects, and reads the volume keys. The constructor
 * publishes the instance through the static Instance property and sets starting volumes.
 * LoadContent must then run once to fill the effect table and the banter and explosion name lists
 * before any Play method is used. Update handles the minus, plus and period keys, and restarts the
 * battle song whenever the media player is not playing, so the music loops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using Zxenlib;

namespace LudumDare33
{
    public class SFXManager : IDisposable
    {
        #region Fields

        private bool _playlistCheck;
        private Song _music;
        /// <summary>
        /// Keys are the short names used by PlayEffect, such as aoeshot and robohit1, and each key
        /// maps to one loaded SoundEffect.
        /// </summary>
        public Dictionary<string, SoundEffect> Effects;
        /// <summary>
        /// Names in this list and in ExplosionList are keys into Effects, and PlayRandomBanter and
        /// PlayRandomExplosion pick from them.
        /// </summary>
        public List<string> BanterList;
        public List<string> ExplosionList;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Set by the constructor, so the most recently constructed manager is the one returned.
        /// </summary>
        public static SFXManager Instance { get; private set; }
        public Game1 Game
        {
            get
            {
                return ZxGame.Instance as Game1;
            }
        }

        #endregion Properties

        #region Methods

        public SFXManager()
        {
            Instance = this;

            // Starting levels are 0.1 for music and 0.5 for effects; the keys in HandleInput
            // change both from here.
            MediaPlayer.Volume = 0.1f;
            SoundEffect.MasterVolume = 0.5f;

            if (Effects == null)
            {
                Effects = new Dictionary<string, SoundEffect>();
            }

            BanterList = new List<string>();
            ExplosionList = new List<string>();
        }

        public void LoadContent()
        {
            _music = Game.Content.Load<Song>(@"dudebro\battle01");
            // Dictionary.Add throws on a duplicate key, so a second LoadContent call on the same
            // instance fails here.
            Effects.Add("bro", Game.Content.Load<SoundEffect>(@"dudebro\bro"));
            Effects.Add("dead00", Game.Content.Load<SoundEffect>(@"dudebro\dead01"));
            Effects.Add("dead01", Game.Content.Load<SoundEffect>(@"dudebro\dead02"));
            Effects.Add("dead02", Game.Content.Load<SoundEffect>(@"dudebro\dead03"));
            Effects.Add("banter1", Game.Content.Load<SoundEffect>(@"dudebro\doyouevenliftbro"));
            Effects.Add("banter2", Game.Content.Load<SoundEffect>(@"dudebro\dudewheresthebeer"));
            Effects.Add("banter3", Game.Content.Load<SoundEffect>(@"dudebro\fart"));
            Effects.Add("banter4", Game.Content.Load<SoundEffect>(@"dudebro\laugh01"));
            Effects.Add("banter5", Game.Content.Load<SoundEffect>(@"dudebro\nowaydude"));
            Effects.Add("banter6", Game.Content.Load<SoundEffect>(@"dudebro\protein"));
            Effects.Add("banter7", Game.Content.Load<SoundEffect>(@"dudebro\wassupbro"));
            Effects.Add("banter8", Game.Content.Load<SoundEffect>(@"dudebro\woahdude"));
            Effects.Add("explode0", Game.Content.Load<SoundEffect>(@"dudebro\xplode0"));
            Effects.Add("explode1", Game.Content.Load<SoundEffect>(@"dudebro\xplode1"));
            Effects.Add("explode2", Game.Content.Load<SoundEffect>(@"dudebro\xplode2"));
            Effects.Add("explode3", Game.Content.Load<SoundEffect>(@"dudebro\xplode3"));
            Effects.Add("explode4", Game.Content.Load<SoundEffect>(@"dudebro\xplode4"));
            Effects.Add("explode5", Game.Content.Load<SoundEffect>(@"dudebro\xplode5"));
            Effects.Add("explode6", Game.Content.Load<SoundEffect>(@"dudebro\xplode6"));
            Effects.Add("explode7", Game.Content.Load<SoundEffect>(@"dudebro\xplode7"));
            Effects.Add("explode8", Game.Content.Load<SoundEffect>(@"dudebro\xplode8"));
            Effects.Add("explode9", Game.Content.Load<SoundEffect>(@"dudebro\xplode9"));
            Effects.Add("aoeshot", Game.Content.Load<SoundEffect>(@"effects\aoe"));
            Effects.Add("aoecharge", Game.Content.Load<SoundEffect>(@"effects\aoecharge"));
            Effects.Add("gunshot1", Game.Content.Load<SoundEffect>(@"effects\gunshot1"));
            Effects.Add("gunshot2", Game.Content.Load<SoundEffect>(@"effects\gunshot2"));
            Effects.Add("hit1", Game.Content.Load<SoundEffect>(@"effects\hit1"));
            Effects.Add("hit2", Game.Content.Load<SoundEffect>(@"effects\hit2"));
            Effects.Add("robohit1", Game.Content.Load<SoundEffect>(@"effects\robohit1"));
            Effects.Add("shot1", Game.Content.Load<SoundEffect>(@"effects\shot1"));

            BanterList.Add("banter1");
            BanterList.Add("banter2");
            BanterList.Add("banter3");
            BanterList.Add("banter4");
            BanterList.Add("banter5");
            BanterList.Add("banter6");
            BanterList.Add("banter7");
            BanterList.Add("banter8");
            // The bro clip is also listed, so random banter draws from nine clips.
            BanterList.Add("bro");

            ExplosionList.Add("explode0");
            ExplosionList.Add("explode1");
            ExplosionList.Add("explode2");
            ExplosionList.Add("explode3");
            ExplosionList.Add("explode4");
            ExplosionList.Add("explode5");
            ExplosionList.Add("explode6");
            ExplosionList.Add("explode7");
            ExplosionList.Add("explode8");
            ExplosionList.Add("explode9");
        }

        public void Update()
        {
            HandleInput();

            // This is checked every frame, so the battle song starts again as soon as it ends or
            // is stopped, including after a song started by PlayMusic finishes.
            if (MediaPlayer.State != MediaState.Playing)
            {
                MediaPlayer.Play(_music);
            }

        }

        private void HandleInput()
        {
            if (Input.GetKeyDown(Keys.OemMinus))
            {
                // Each press moves both volumes by 0.1, clamped to 0..1: from the starting 0.1 and
                // 0.5, minus gives 0 and 0.4.
                MediaPlayer.Volume = MathHelper.Clamp(MediaPlayer.Volume - 0.1f, 0, 1);
                SoundEffect.MasterVolume = MathHelper.Clamp(SoundEffect.MasterVolume - 0.1f, 0, 1);
            }
            if (Input.GetKeyDown(Keys.OemPlus))
            {

                MediaPlayer.Volume = MathHelper.Clamp(MediaPlayer.Volume + 0.1f, 0, 1);
                SoundEffect.MasterVolume = MathHelper.Clamp(SoundEffect.MasterVolume + 0.1f, 0, 1);
            }
            if (Input.GetKeyDown(Keys.OemPeriod))
            {

                ToggleVolume();
            }
        }

        public void PlayMusic(Song s)
        {
            if (MediaPlayer.State != MediaState.Playing)
            {
                MediaPlayer.Play(s);
            }
        }

        public void PlayEffect(string effectName)
        {
            // Throws KeyNotFoundException for any name not loaded in LoadContent, including every
            // call made before LoadContent or after Dispose.
            Effects[effectName].Play();
        }

        public void PlayRandomBanter()
        {
            // Random.Next's upper bound is exclusive, so every index from 0 to Count-1 can be
            // chosen; on an empty list, as before LoadContent, the index lookup throws.
            Effects[BanterList[Game.Random.Next(0, BanterList.Count)]].Play();
        }

        public void PlayRandomExplosion()
        {
            Effects[ExplosionList[Game.Random.Next(0, ExplosionList.Count)]].Play();
        }

        public void Dispose()
        {
            _music.Dispose();
            Effects.Clear();
        }

        #region Utility
        private void ToggleVolume()
        {
            // The decision reads only the music volume: if music is above 0, both volumes are
            // muted, and otherwise both are set to 0.2 whatever they were before.
            if (MediaPlayer.Volume > 0)
            {
                SoundEffect.MasterVolume = 0;
                MediaPlayer.Volume = 0;
            }
            else
            {
                SoundEffect.MasterVolume = 0.2f;
                MediaPlayer.Volume = 0.2f;
            }
        }
        #endregion Utility

        #endregion Methods

    }
}
