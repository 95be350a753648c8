// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Zxenlib
{
    public enum CollisionType
    {
        physical
    }

    /// <summary>
    /// What a body met: another body's object, or null for level geometry.
    /// </summary>
    public class Collision
    {
        public GameObject CollisionObject { get; private set; }
        public CollisionType CollisionType { get; private set; }

        internal Collision(GameObject collisionObject)
        {
            CollisionObject = collisionObject;
            CollisionType = CollisionType.physical;
        }
    }

    /// <summary>
    /// Moves its object each Update: gravity, the added velocities, horizontal drag, then the move,
    /// stopped by solid tiles. Reports the tiles and the overlapping bodies it meets.
    /// </summary>
    public class PhysicsComponent : ObjectComponent
    {
        internal const float PixelsPerMetre = 100f;
        private const float MaxFallSpeed = 500f;
        private const float Drag = 0.5f;
        private readonly World _world;
        private Vector2 _addedVelocity;

        public static List<PhysicsComponent> PhysicsComponents { get; } = new List<PhysicsComponent>();

        public bool IsKinematic { get; set; }
        public bool ApplyGravity { get; set; } = true;
        public bool CheckAgainstWorld { get; set; } = true;
        public bool IsOnGround { get; private set; }

        public event Action<Collision> CollisionOccurred;

        public PhysicsComponent(GameObject parent, World world)
            : base(parent)
        {
            _world = world;
            PhysicsComponents.Add(this);
        }

        /// <summary>
        /// Added to the velocity at the next step.
        /// </summary>
        public void AddModifiedVelocity(Vector2 velocity)
        {
            _addedVelocity += velocity;
        }

        public override void Update(float deltaTime)
        {
            if (!IsKinematic)
            {
                Step(deltaTime);
            }
            List<PhysicsComponent> near = new List<PhysicsComponent>();
            _world.CollissionQuadTree.Query(Transform.Bounds, near);
            foreach (PhysicsComponent other in near)
            {
                if (other != this && other.Parent != Parent && other.Transform.Bounds.Intersects(Transform.Bounds))
                {
                    CollisionOccurred?.Invoke(new Collision(other.Parent));
                }
            }
        }

        private void Step(float deltaTime)
        {
            Vector2 velocity = Transform.Velocity;
            if (ApplyGravity)
            {
                velocity.Y += ZxGame.Instance.Gravity.Y * PixelsPerMetre * deltaTime;
            }
            velocity.Y = MathHelper.Clamp(velocity.Y, -MaxFallSpeed, MaxFallSpeed);
            velocity += _addedVelocity;
            _addedVelocity = Vector2.Zero;
            velocity.X *= Drag;

            Vector2 move = velocity * deltaTime;
            Vector2 half = Transform.Size / 2;
            Vector2 position = Transform.Position;
            bool hit = false;
            if (CheckAgainstWorld)
            {
                float dx = _world.Sweep(position.X - half.X, position.X + half.X, move.X, position.Y - half.Y, position.Y + half.Y, true);
                if (dx != move.X)
                {
                    velocity.X = 0;
                    hit = true;
                }
                position.X += dx;
                float dy = _world.Sweep(position.Y - half.Y, position.Y + half.Y, move.Y, position.X - half.X, position.X + half.X, false);
                IsOnGround = move.Y >= 0 && dy != move.Y;
                if (dy != move.Y)
                {
                    velocity.Y = 0;
                    hit = true;
                }
                position.Y += dy;
            }
            else
            {
                position += move;
            }
            Transform.Position = position;
            Transform.Velocity = velocity;
            if (hit)
            {
                CollisionOccurred?.Invoke(new Collision(null));
            }
        }

        public override void Dispose()
        {
            PhysicsComponents.Remove(this);
        }
    }
}
