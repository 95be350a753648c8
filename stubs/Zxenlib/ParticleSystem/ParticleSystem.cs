// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib.Graphics;

namespace Zxenlib.ParticleSystem
{
    /// <summary>
    /// Bursts of count particles from its object's position, each a random one of the sprites,
    /// flying at a random velocity in the set ranges for ParticleTimeToLive seconds. The position
    /// given at construction is not kept: the object moves, and each burst starts where it is then.
    /// </summary>
    public class ParticleSystem : ObjectComponent
    {
        private class Particle
        {
            public Sprite Sprite;
            public Vector2 Position;
            public Vector2 Velocity;
            public float Age;
        }

        private readonly List<string> _spriteNames;
        private readonly string _atlasName;
        private readonly int _count;
        private readonly List<Particle> _particles = new List<Particle>();
        private bool _playing;

        public static List<ParticleSystem> AllParticleSystems { get; } = new List<ParticleSystem>();

        public float ParticleMaxVelocityX { get; set; }
        public float ParticleMinVelocityX { get; set; }
        public float ParticleMaxVelocityY { get; set; }
        public float ParticleMinVelocityY { get; set; }
        public bool ApplyGravity { get; set; }
        /// <summary>
        /// A looping system bursts again once its particles have died, until Stop.
        /// </summary>
        public bool Loop { get; set; }
        public float ParticleTimeToLive { get; set; } = 1f;

        public ParticleSystem(GameObject parent, List<string> spriteNames, string atlasName, Vector2 position, int count)
            : base(parent)
        {
            _spriteNames = spriteNames;
            _atlasName = atlasName;
            _count = count;
            AllParticleSystems.Add(this);
        }

        public void Play()
        {
            _playing = true;
            System.Random random = ZxGame.Instance.Random;
            for (int i = 0; i < _count; i++)
            {
                _particles.Add(new Particle
                {
                    Sprite = SpriteManager.Instance.CreateSprite(_spriteNames[random.Next(_spriteNames.Count)], _atlasName),
                    Position = Transform.Position,
                    Velocity = new Vector2(MathHelper.Lerp(ParticleMinVelocityX, ParticleMaxVelocityX, (float)random.NextDouble()),
                                           MathHelper.Lerp(ParticleMinVelocityY, ParticleMaxVelocityY, (float)random.NextDouble())),
                });
            }
        }

        public void Stop()
        {
            _playing = false;
            _particles.Clear();
        }

        public override void Update(float deltaTime)
        {
            foreach (Particle particle in _particles)
            {
                if (ApplyGravity)
                {
                    particle.Velocity += ZxGame.Instance.Gravity * PhysicsComponent.PixelsPerMetre * deltaTime;
                }
                particle.Position += particle.Velocity * deltaTime;
                particle.Age += deltaTime;
            }
            _particles.RemoveAll(p => p.Age >= ParticleTimeToLive);
            if (Loop && _playing && _particles.Count == 0)
            {
                Play();
            }
        }

        /// <summary>
        /// Draws in its own batch, seen through the active camera.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!Enabled || _particles.Count == 0)
            {
                return;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null,
                              ZxGame.Instance.ActiveCamera.GetTransformation(spriteBatch.GraphicsDevice));
            foreach (Particle particle in _particles)
            {
                Rectangle source = particle.Sprite.SourceRect;
                particle.Sprite.Draw(spriteBatch, new Rectangle((int)particle.Position.X - source.Width / 2, (int)particle.Position.Y - source.Height / 2,
                                                                source.Width, source.Height));
            }
            spriteBatch.End();
        }

        public override void Dispose()
        {
            AllParticleSystems.Remove(this);
        }
    }
}
