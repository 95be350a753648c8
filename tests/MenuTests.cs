/*
 * Drives the main menu through SteppedGame. It checks the colours of the two buttons with the
 * pointer away from them and over them, the how-to-play label toggled by its button, the exit
 * button in a separately started program, and the music and volume keys. Button centres come from
 * the menu's private fields by reflection, and pixel arrays are read row-major at y * 1024 + x.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using Zxenlib.UI;

namespace LudumDare33.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartShowsTheMenuWithItsButtonsHovered()
        {
            using var game = new SteppedGame();
            Assert.Equal(1024, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(768, game.GraphicsDevice.PresentationParameters.BackBufferHeight);

            // The pointer is placed in a corner before the frame is stepped, so the next Render
            // samples the buttons with the pointer away from them.
            Mouse.SetPosition(5, 5);
            game.Step();
            Color[] pixels = game.Render();
            Point start = SteppedGame.Field<Button>(game.MainMenu, "_startButton").Bounds.Center;
            Point exit = SteppedGame.Field<Button>(game.MainMenu, "_exitButton").Bounds.Center;
            // The back buffer is 1024 pixels wide, so a point (10, 2) reads element 2 * 1024 + 10
            // = 2058.
            Assert.Equal(new Color(0x40, 0x60, 0x80), pixels[start.Y * 1024 + start.X]);
            Assert.Equal(new Color(0x80, 0x40, 0x40), pixels[exit.Y * 1024 + exit.X]);
            Assert.Equal(new Color(0x30, 0x38, 0x48), pixels[100 * 1024 + 512]);

            // With the pointer on the start button's centre, one stepped frame must change that
            // pixel to a different colour.
            Mouse.SetPosition(start.X, start.Y);
            game.Step();
            Assert.Equal(new Color(0x60, 0xa0, 0xe0), game.Render()[start.Y * 1024 + start.X]);
        }

        [Fact]
        public void HowToPlayTogglesTheControls()
        {
            using var game = new SteppedGame();
            Label text = SteppedGame.Field<Label>(game.MainMenu, "_howToPlay");
            Assert.False(text.IsEnabled);

            // Click presses and releases the display's left button through xdotool, a frame each.
            // The second click must hide the label again, so each click toggles it.
            game.Click("_htpButton");
            Assert.True(text.IsEnabled);
            Assert.StartsWith("Controls:", text.Text);

            game.Click("_htpButton");
            Assert.False(text.IsEnabled);
        }

        [Fact]
        public void ExitEndsTheProgramWithZero()
        {
            using Process program = Process.Start(Path.Combine(AppContext.BaseDirectory, "LudumDare33"));
            // The exit button's centre on the 1024x768 menu; clicked until the menu is up.
            for (int i = 0; i < 20 && !program.WaitForExit(1000); i++)
            {
                // Each try moves the pointer to (511, 494) and then one pixel right, and holds the
                // left button for 0.2 s. The loop makes at most 20 tries, each waiting up to a
                // second for the program to end.
                Process.Start("xdotool", "mousemove 511 494 mousemove_relative 1 0 mousedown 1 sleep 0.2 mouseup 1").WaitForExit();
            }
            bool exited = program.HasExited;
            if (!exited)
            {
                // A program still running is killed before the assertion fails, so a failed run
                // still ends it.
                program.Kill();
            }
            Assert.True(exited);
            Assert.Equal(0, program.ExitCode);
        }

        [Fact]
        public void SoundLoadsLoopsAndFollowsTheVolumeKeys()
        {
            using var game = new SteppedGame();
            SFXManager sound = SFXManager.Instance;
            // Thirty effects are loaded, and every key in the banter and explosion lists must be
            // among them.
            Assert.Equal(30, sound.Effects.Count);
            Assert.All(sound.BanterList.Concat(sound.ExplosionList), key => Assert.Contains(key, sound.Effects.Keys));
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // After the music is stopped, one stepped frame must find it playing again.
            MediaPlayer.Stop();
            game.Step();
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            MediaPlayer.Volume = 0.1f;
            SoundEffect.MasterVolume = 0.5f;
            // Tap holds the key for two frames and releases it for two. OemPlus raises both
            // volumes by 0.1, from 0.1 and 0.5 to 0.2 and 0.6.
            game.Tap(Keys.OemPlus);
            Assert.Equal(0.2f, MediaPlayer.Volume, 3);
            Assert.Equal(0.6f, SoundEffect.MasterVolume, 3);
            // Three OemMinus taps take the master volume from 0.6 to 0.3, while the music volume
            // stops at 0: 0.2, 0.1, 0, 0.
            game.Tap(Keys.OemMinus);
            game.Tap(Keys.OemMinus);
            game.Tap(Keys.OemMinus);
            Assert.Equal(0f, MediaPlayer.Volume, 3);
            Assert.Equal(0.3f, SoundEffect.MasterVolume, 3);

            // From 0 and 0.3, OemPeriod leaves both volumes at 0.2, and a second tap sets both to
            // exactly 0.
            game.Tap(Keys.OemPeriod);
            Assert.Equal(0.2f, MediaPlayer.Volume, 3);
            Assert.Equal(0.2f, SoundEffect.MasterVolume, 3);
            game.Tap(Keys.OemPeriod);
            Assert.Equal(0f, MediaPlayer.Volume);
            Assert.Equal(0f, SoundEffect.MasterVolume);
        }
    }
}
