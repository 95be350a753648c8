using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zxenlib;
using Zxenlib.UI;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LudumDare33.Tests
{
    /// <summary>
    /// Game1 as Program starts it, in a window of the test's display, stepped at 60 frames a second.
    /// Keys are held through MonoGame's own key list, which the window's events fill in a normal run.
    /// </summary>
    public class SteppedGame : Game1
    {
        public const float Frame = 1f / 60f;
        private readonly List<Keys> _keys;
        private TimeSpan _total;

        public SteppedGame()
        {
            // A game's objects outlive it in the library's singletons; start from none.
            ObjectManager.Instance.RemoveAllObjects(true);
            _keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            _keys.Clear();
            RunOneFrame();
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                _total += TimeSpan.FromSeconds(Frame);
                Update(new GameTime(_total, TimeSpan.FromSeconds(Frame)));
            }
        }

        public void Seconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds / Frame));
        }

        public void Hold(Keys key)
        {
            _keys.Add(key);
        }

        public void Release(Keys key)
        {
            _keys.Remove(key);
        }

        /// <summary>
        /// Presses the key for one frame.
        /// </summary>
        public void Tap(Keys key)
        {
            Hold(key);
            Step(2);
            Release(key);
            Step(2);
        }

        public Color[] Render()
        {
            Draw(new GameTime(_total, TimeSpan.FromSeconds(Frame)));
            Color[] pixels = new Color[1024 * 768];
            GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Presses and releases the display's left button over a menu button, a frame each. MonoGame
        /// reads the button when the pointer is placed.
        /// </summary>
        public void Click(string button)
        {
            Point centre = Field<Button>(MainMenu, button).Bounds.Center;
            foreach (string action in new[] { "mousedown", "mouseup" })
            {
                Process.Start("xdotool", action + " 1").WaitForExit();
                Mouse.SetPosition(centre.X, centre.Y);
                Step();
            }
        }

        /// <summary>
        /// Clicks Start and lets the robot land.
        /// </summary>
        public GameObject StartGame()
        {
            Click("_startButton");
            Step(30);
            return GameManager.Instance.PlayerObj;
        }

        /// <summary>
        /// A bro made as GameManager.SpawnBro makes one, offset pixels beside the robot, once its
        /// first invulnerability has passed.
        /// </summary>
        public AiActorComponent SpawnBro(float offset, bool melee = true)
        {
            GameObject player = GameManager.Instance.PlayerObj;
            GameObject bro = GameObject.Create("NEWBRO");
            bro.Tag = "bro";
            bro.AddComponent(new PhysicsComponent(bro, World.Instance));
            AiActorComponent ai = new AiActorComponent(bro, player, melee);
            bro.AddComponent(ai);
            bro.Transform.Position = player.Transform.Position + new Vector2(offset, 0);
            GameManager.Instance.LivingBros.Add(ai);
            Step(31);
            return ai;
        }

        public int CountPixels(Color colour)
        {
            return Array.FindAll(Render(), p => p == colour).Length;
        }
    }
}
