/*
 * Plays the started game through SteppedGame: where the robot lands and what the HUD reads,
 * walking to the left wall with the camera, the three attacks against bros placed by SpawnBro, and
 * the particles and explosion drawn for damage and death. Each test builds a fresh game and gives
 * input only by held and tapped keys. It then checks positions, health and rendered pixel colours.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zxenlib;
using Zxenlib.Graphics;
using Zxenlib.UI;

namespace LudumDare33.Tests
{
    public class PlayTests
    {
        [Fact]
        public void StartPutsTheRobotOnTheFloorOfTheWorldWithTheHud()
        {
            using var game = new SteppedGame();
            GameObject robot = game.StartGame();

            // World's constructor sets World.Instance, so the play state's world must be the last
            // World constructed.
            Assert.Same(World.Instance, game.PlayState.World);
            Assert.Equal(1125f, robot.Transform.Position.X);
            Assert.True(robot.GetComponentOfType<PhysicsComponent>().IsOnGround);
            // LoadTestLevel makes every row from Height / 2 down solid, so the floor's top is at
            // (Height / 2) * PixelHeight, with integer division. The robot's bottom must lie
            // within one pixel of it.
            Assert.Equal(World.Instance.Height / 2 * World.Instance.PixelHeight, robot.Transform.Bounds.Bottom, 1f);
            GameManager manager = GameManager.Instance;
            Assert.Equal("Wave: 0", SteppedGame.Field<Label>(manager, "_currentWaveLabel").Text);
            Assert.Equal("Current Level: 1", SteppedGame.Field<Label>(manager, "_playerLevel").Text);
            Assert.Equal("Next Wave In: 9", SteppedGame.Field<Label>(manager, "_intermissionTimerLabel").Text);
            // Buildings stand on the floor: a building's colour just above it.
            Color[] pixels = game.Render();
            // Skip(431 * 1024).Take(1024) selects row 431 of the row-major buffer.
            Assert.Contains(pixels.Skip(431 * 1024).Take(1024), p => p == new Color(0x50, 0x58, 0x70) || p == new Color(0x58, 0x60, 0x50) || p == new Color(0x60, 0x50, 0x50));
        }

        [Fact]
        public void ArrowsMoveTheRobotUntilTheWallWithTheCameraClamped()
        {
            using var game = new SteppedGame();
            GameObject robot = game.StartGame();
            AnimatedSpriteComponent sprite = robot.GetComponentOfType<AnimatedSpriteComponent>();

            // Sixty frames of Right must move the robot 190 to 230 pixels, and the camera's X must
            // equal the robot's.
            game.Hold(Keys.Right);
            game.Seconds(1f);
            Assert.InRange(robot.Transform.Position.X, 1125f + 190f, 1125f + 230f);
            Assert.Equal(SpriteEffects.None, sprite.Sprite.SpriteEffects);
            Assert.Equal(robot.Transform.Position.X, game.ActiveCamera.Transform.Position.X);
            game.Release(Keys.Right);

            // Eight seconds of Left reach the wall. Column 0 is solid, so the robot's left edge
            // stops at PixelWidth, and the camera stops at 512, half the 1024-pixel width.
            game.Hold(Keys.Left);
            game.Seconds(8f);
            Assert.Equal(SpriteEffects.FlipHorizontally, sprite.Sprite.SpriteEffects);
            Assert.Equal(World.Instance.PixelWidth, robot.Transform.Bounds.Left, 1f);
            Assert.Equal(512f, game.ActiveCamera.Transform.Position.X);
            Assert.True(robot.GetComponentOfType<PhysicsComponent>().IsOnGround);

            // No red pixel is drawn until OemTilde has been held for a frame.
            Assert.Equal(0, game.CountPixels(Color.Red));
            game.Hold(Keys.OemTilde);
            game.Step();
            Assert.True(game.CountPixels(Color.Red) > 0);
        }

        [Fact]
        public void MeleeHitsABroInFrontOnce()
        {
            using var game = new SteppedGame();
            game.StartGame();
            AiActorComponent bro = game.SpawnBro(60f);
            int health = bro.Stats.CurrentHealth;

            // SpawnBro has already stepped 31 frames. The tap and half a second, 34 frames in all,
            // must take exactly 750 health, one hit.
            game.Tap(Keys.A);
            game.Seconds(0.5f);
            Assert.Equal(health - 750, bro.Stats.CurrentHealth);
        }

        [Fact]
        public void BlasterBallFliesThroughBrosAndDiesAtTheWall()
        {
            using var game = new SteppedGame();
            game.StartGame();
            AiActorComponent near = game.SpawnBro(200f);
            AiActorComponent far = game.SpawnBro(400f);
            int health = near.Stats.CurrentHealth;

            game.Tap(Keys.S);
            PhysicsComponent ball = null;
            for (int i = 0; i < 60 && ball == null; i++)
            {
                game.Step();
                // The ball is the first physics component whose object is tagged projectile,
                // searched for over up to 60 frames.
                ball = PhysicsComponent.PhysicsComponents.FirstOrDefault(p => p.Parent.Tag == "projectile");
            }
            Assert.NotNull(ball);
            game.Step(10);
            float x = ball.Transform.Position.X;
            // Over 12 frames, 0.2 s, the ball must travel 190 pixels give or take 10, about 950
            // pixels a second.
            game.Step(12);
            Assert.Equal(190f, ball.Transform.Position.X - x, 10f);

            game.Seconds(0.8f);
            // The bros at 200 and 400 pixels lose the same 1100, so the ball hits both.
            Assert.Equal(health - 1100, near.Stats.CurrentHealth);
            Assert.Equal(health - 1100, far.Stats.CurrentHealth);
            game.Seconds(0.5f);
            Assert.DoesNotContain(ball, PhysicsComponent.PhysicsComponents);
            // Half a second later the ball is gone from the physics list and has stopped within 30
            // pixels of the left edge of the solid last column.
            Assert.True(ball.Transform.Position.X > (World.Instance.Width - 1) * World.Instance.PixelWidth - 30);
        }

        [Fact]
        public void SuperHurtsOnlyTheBrosAliveWhenItStarts()
        {
            using var game = new SteppedGame();
            game.StartGame();
            AiActorComponent left = game.SpawnBro(-150f);
            AiActorComponent right = game.SpawnBro(150f);
            int health = left.Stats.CurrentHealth;

            game.Tap(Keys.D);
            // Stepping until the left bro first loses health marks when the super has begun
            // hitting.
            while (left.Stats.CurrentHealth == health)
            {
                game.Step();
            }
            // SpawnBro steps 31 frames itself. This late bro must keep full health while the two
            // earlier bros each take two hits of 1800.
            AiActorComponent late = game.SpawnBro(100f);
            game.Seconds(1f);
            Assert.Equal(health - 2 * 1800, left.Stats.CurrentHealth);
            Assert.Equal(health - 2 * 1800, right.Stats.CurrentHealth);
            Assert.Equal(late.Stats.Basehealth, late.Stats.CurrentHealth);
        }

        [Fact]
        public void DamageBurstsParticlesAndADeadRobotExplodes()
        {
            using var game = new SteppedGame();
            GameObject robot = game.StartGame();
            AiActorComponent bro = game.SpawnBro(150f);
            Color spark = new Color(0xff, 0xff, 0x80), blood = new Color(0xb0, 0x00, 0x00);
            // Neither the spark colour nor the blood colour is on screen before any damage.
            Assert.Equal(0, game.CountPixels(spark) + game.CountPixels(blood));

            // One hit on the robot and one on the bro must show both colours after a single frame.
            robot.GetComponentOfType<StatsComponent>().TakeDamage(1000);
            bro.Stats.TakeDamage(1000);
            game.Step();
            Assert.True(game.CountPixels(spark) > 0);
            Assert.True(game.CountPixels(blood) > 0);

            // After damage of 90000 and a second of frames, one of three fire colours must be on
            // screen.
            robot.GetComponentOfType<StatsComponent>().TakeDamage(90000);
            game.Seconds(1f);
            Color[] pixels = game.Render();
            Assert.Contains(pixels, p => p == new Color(0xff, 0x80, 0x00) || p == new Color(0xff, 0xb0, 0x00) || p == new Color(0xff, 0x40, 0x00));
        }
    }
}
