/*
 * Fires a horizontal energy-ball projectile for the player. BlasterFactory builds a gravity-free
 * object with a PhysicsComponent and then adds this component. Awake attaches the looping ball
 * sprite. Initialize, which reads that PhysicsComponent from the parent, subscribes to its
 * collisions. Each Update pushes the ball at 950 units times the direction, and OnCollision
 * damages bros or destroys the ball on a physical hit against no object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib;
using Zxenlib.Graphics;
using System.Collections.Generic;

namespace LudumDare33
{
    public class BlasterBall : ObjectComponent
    {
        #region Fields

        private Player _player;
        private PhysicsComponent _physics;
        private AnimatedSpriteComponent _animComp;
        private Zxenlib.Graphics.Animation _blasterAnim;
        /// <summary>
        /// The sign of travel: it is multiplied into the velocity and also passed to
        /// ChangeAnimation as its second argument.
        /// </summary>
        private int _direction;

        #endregion Fields

        #region Properties

        public int Damage { get; set; }

        #endregion Properties

        #region Constructors

        public BlasterBall(GameObject parent, Player player, int direction)
            : base(parent)
        {
            _player = player;
            _direction = direction;
            // Damage is fixed at construction as 110% of the creator's attack power, truncated: an
            // attack power of 100 gives 110, and 7 gives 7 because 7.7 is truncated.
            Damage = (int)(_player.Stats.CurrentAttackPower * 1.1f);
        }

        #endregion Constructors

        #region Methods

        public override void Awake()
        {
            base.Awake();

            var blasterFrames = new List<string>();
            blasterFrames.Add("EnergyBall_1");
            blasterFrames.Add("EnergyBall_2");
            blasterFrames.Add("EnergyBall_3");
            _blasterAnim = Animation.AnimationFactory(blasterFrames,
                                                      "effects", 0.05f);
            _animComp = new AnimatedSpriteComponent(Parent, _blasterAnim);
            Parent.AddComponent(_animComp);

        }

        public override void Initialize()
        {
            _physics = Parent.GetComponentOfType<PhysicsComponent>();
            _physics.CollisionOccurred += OnCollision;

            _animComp.ChangeAnimation(_blasterAnim, _direction);
            _animComp.PlayCurrentAnimation();
        }

        public override void Update(float deltaTime)
        {
            _animComp.ChangeAnimation(_blasterAnim, _direction);
            // This is added every frame as a modified velocity; with direction -1 it is (-950, 0).
            _physics.AddModifiedVelocity(new Vector2(950 * _direction, 0));

        }
        public void OnCollision(Collision col)
        {
            if (col.CollisionObject != null)
            {
                // A bro takes Damage, subject to its own invulnerability window, and the ball is
                // not destroyed in this branch.
                if (col.CollisionObject.Tag == "bro")
                {
                    col.CollisionObject.GetComponentOfType<StatsComponent>().TakeDamage(Damage);
                    return;
                }
            }
            else if (col.CollisionType == CollisionType.physical)
            {
                GameObject.Destroy(Parent);
            }

        }

        public static GameObject BlasterFactory(Vector2 position, Player creator, int direction)
        {
            var rangedAttack = GameObject.Create();
            rangedAttack.Transform.Position = position;
            var physics = new PhysicsComponent(rangedAttack, World.Instance);
            physics.ApplyGravity = false;
            rangedAttack.AddComponent(physics);
            rangedAttack.AddComponent(new BlasterBall(rangedAttack, creator, direction));
            rangedAttack.Tag = "projectile";

            return rangedAttack;
        }
        #endregion Methods
    }

}
