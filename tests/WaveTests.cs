/*
 * Runs whole waves through SteppedGame and GameManager: the intermission, the eight bros a wave
 * spawns and how they chase and hurt the robot, and the end of a wave with the level-up and HUD.
 * It also covers the game-over image with its F5 restart and F4 quit keys. StartWave steps until
 * GameManager lists living bros and returns a copy of that list, so later removals leave the
 * test's list whole. HUD text is read from GameManager's private labels by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zxenlib;
using Zxenlib.Graphics;
using Zxenlib.UI;

namespace LudumDare33.Tests
{
    public class WaveTests
    {
        private static string Text(string label)
        {
            return SteppedGame.Field<Label>(GameManager.Instance, label).Text;
        }

        /// <summary>
        /// Runs the intermission up to the frame the bros spawn.
        /// </summary>
        private static List<AiActorComponent> StartWave(SteppedGame game)
        {
            // The loop has no frame limit and ends only when the first bros appear.
            while (GameManager.Instance.LivingBros.Count == 0)
            {
                game.Step();
            }
            return GameManager.Instance.LivingBros.ToList();
        }

        [Fact]
        public void AWaveSpawnsEightBrosThatChaseAndHitTheRobot()
        {
            using var game = new SteppedGame();
            GameObject robot = game.StartGame();
            StatsComponent stats = robot.GetComponentOfType<StatsComponent>();
            // The robot is hurt before the wave, so its full health at spawn shows the wave start
            // restoring it.
            stats.TakeDamage(5000);

            List<AiActorComponent> bros = StartWave(game);
            Assert.Equal(8, bros.Count);
            Assert.Equal(stats.Basehealth, stats.CurrentHealth);
            Label[] labels = SteppedGame.Field<Label[]>(GameManager.Instance, "_broBarInfo");
            // Each bro's distance from the robot at spawn, kept for comparison after three
            // seconds.
            float[] distances = bros.Select(b => System.Math.Abs(b.Transform.Position.X - robot.Transform.Position.X)).ToArray();
            Assert.Equal(1, GameManager.Instance.CurrentWave);

            game.Seconds(3f);
            for (int i = 0; i < 8; i++)
            {
                // Label i reads "MeleeBro " or "GunBro ", then the index, then current / base
                // health, for example "GunBro 3: 900 / 1000".
                Assert.Equal((bros[i].IsMelee ? "MeleeBro " : "GunBro ") + i + ": " + bros[i].Stats.CurrentHealth + " / " + bros[i].Stats.Basehealth, labels[i].Text);
                Assert.True(bros[i].Parent.GetComponentOfType<PhysicsComponent>().IsOnGround);
                float distance = System.Math.Abs(bros[i].Transform.Position.X - robot.Transform.Position.X);
                // A bro counts as chasing if it is closer than at spawn, or already within 60
                // pixels for melee or 250 for a gun bro.
                Assert.True(distance < distances[i] || distance <= (bros[i].IsMelee ? 60 : 250));
            }
            Assert.True(stats.CurrentHealth < stats.Basehealth);

            // Damage equal to its current health kills the first bro. One frame later its label
            // reads DEAD and its sprite plays the animation held in its private death field,
            // matched by Id.
            bros[0].Stats.TakeDamage(bros[0].Stats.CurrentHealth);
            game.Step();
            Assert.Equal("DEAD", labels[0].Text);
            Assert.Equal(SteppedGame.Field<Animation>(bros[0], "_deathAnimation").Id, bros[0].Parent.GetComponentOfType<AnimatedSpriteComponent>().Animation.Id);
        }

        [Fact]
        public void AWaveEndsWhenItsLastBroDiesAndTheRobotLevelsUp()
        {
            using var game = new SteppedGame();
            GameObject robot = game.StartGame();
            List<AiActorComponent> bros = StartWave(game);
            game.Seconds(0.5f);

            // Seven kills still leave 8 bros listed a frame later, so the dead stay in the list
            // while any bro of the wave lives.
            bros.Take(7).ToList().ForEach(b => b.Stats.TakeDamage(b.Stats.CurrentHealth));
            game.Step();
            Assert.Equal(8, GameManager.Instance.LivingBros.Count);

            // The last kill empties the list within two frames and brings the level-up and HUD
            // text checked below.
            bros[7].Stats.TakeDamage(bros[7].Stats.CurrentHealth);
            game.Step(2);
            Assert.Empty(GameManager.Instance.LivingBros);
            Assert.Equal(2, robot.GetComponentOfType<StatsComponent>().CharacterLevel);
            Assert.Equal("Wave: 1", Text("_currentWaveLabel"));
            Assert.Equal("Current Level: 2  LEVEL UP!", Text("_playerLevel"));
            Assert.EndsWith("(+86)", Text("_playerAttackStats"));
            Assert.Equal("Next Wave In: 10", Text("_intermissionTimerLabel"));

            // A bro of wave 2 has at least the health of two level-ups, more than wave 1's least.
            Assert.All(StartWave(game), b => Assert.True(b.Stats.Basehealth >= 10000 + 86 + 137));
            Assert.Equal(2, GameManager.Instance.CurrentWave);
        }

        [Fact]
        public void GameOverShowsAfterSevenSecondsThenF5RestartsAndF4Quits()
        {
            using var game = new SteppedGame();
            GameObject robot = game.StartGame();
            StartWave(game);
            Image gameOver = SteppedGame.Field<Image>(GameManager.Instance, "_gameOverImage");

            robot.GetComponentOfType<StatsComponent>().TakeDamage(int.MaxValue / 2);
            // The game-over image must still be hidden after about 6.9 s of frames and shown after
            // about 7.1 s.
            game.Seconds(6.9f);
            Assert.False(gameOver.IsEnabled);
            game.Seconds(0.2f);
            Assert.True(gameOver.IsEnabled);

            // F5 starts over: a new player object at the start X of 1125, alive, with no bros,
            // wave 0 and the game-over image hidden.
            game.Tap(Keys.F5);
            GameObject fresh = GameManager.Instance.PlayerObj;
            Assert.NotSame(robot, fresh);
            Assert.False(gameOver.IsEnabled);
            Assert.Empty(GameManager.Instance.LivingBros);
            Assert.Equal(0, GameManager.Instance.CurrentWave);
            Assert.Equal(1125f, fresh.Transform.Position.X);
            Assert.True(fresh.GetComponentOfType<StatsComponent>().IsAlive);
            game.Seconds(1f);
            Assert.Equal("Next Wave In: 9", Text("_intermissionTimerLabel"));

            fresh.GetComponentOfType<StatsComponent>().TakeDamage(int.MaxValue / 2);
            game.Seconds(7.1f);
            // F4 only asks the game to exit, so the test reads Game's private exit flag by
            // reflection.
            game.Tap(Keys.F4);
            Assert.True((bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game));
        }
    }
}
