/*
 * Creates a melee swing hitbox that lives for 0.1 s. MeleeObjectFactory builds a gravity-free
 * object with a PhysicsComponent and then adds this component. Awake shows the swing sprite facing
 * the given direction. Initialize hooks the physics collision event and plays the hit sound.
 * Update destroys the object once the lifetime has elapsed, and bros it collides with in that
 * window are passed to TakeDamage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib;
using Zxenlib.Graphics;
using System.Collections.Generic;

namespace LudumDare33
{
    public class PlayerMeleeAttack : ObjectComponent
    {
        #region Fields

        private Player _player;
        private PhysicsComponent _physics;
        private AnimatedSpriteComponent _animComp;
        private int _direction;
        private float _timer;
        private float _lifeTime = 0.1f;

        #endregion Fields

        #region Properties

        public int Damage { get; set; }

        #endregion Properties

        #region Constructors

        public PlayerMeleeAttack(GameObject parent, Player player, int direction)
            : base(parent)
        {
            _player = player;
            _direction = direction;
            // Damage is 75% of attack power, truncated, so an attack power of 100 gives 75.
            Damage = (int)(_player.Stats.CurrentAttackPower * 0.75f);
        }

        #endregion Constructors

        #region Methods

        public override void Awake()
        {
            base.Awake();

            var swingAnim = Animation.AnimationFactory(new List<string>() { "Swing" },
                                                       "effects", 0.05f, 1, false);
            _animComp = new AnimatedSpriteComponent(Parent, swingAnim);
            Parent.AddComponent(_animComp);
            _animComp.ChangeAnimation(swingAnim, _direction);

        }

        public override void Initialize()
        {
            // Relies on MeleeObjectFactory adding the PhysicsComponent to the parent before this
            // component.
            _physics = Parent.GetComponentOfType<PhysicsComponent>();
            _physics.CollisionOccurred += OnCollision;

            SFXManager.Instance.PlayEffect("robohit1");
        }

        public override void Update(float deltaTime)
        {
            _timer += deltaTime;
            if (_timer >= _lifeTime)
            {
                GameObject.Destroy(Parent);
            }

        }
        public void OnCollision(Collision col)
        {
            // Only objects tagged bro are hurt, and collisions with no object or with other tags
            // are ignored. A hit does not destroy the hitbox; only the lifetime in Update does.
            if (col.CollisionObject != null && col.CollisionObject.Tag == "bro")
            {
                col.CollisionObject.GetComponentOfType<StatsComponent>().TakeDamage(Damage);

            }

        }

        public static GameObject MeleeObjectFactory(Vector2 position, Player creator, int direction)
        {
            var meleeAttack = GameObject.Create();
            meleeAttack.Transform.Position = position;
            var physics = new PhysicsComponent(meleeAttack, World.Instance);
            // Gravity is off so the hitbox does not fall during its short life.
            physics.ApplyGravity = false;
            meleeAttack.AddComponent(physics);
            meleeAttack.AddComponent(new PlayerMeleeAttack(meleeAttack, creator, direction));
            meleeAttack.Tag = "meleeAttack";

            return meleeAttack;
        }
        #endregion Methods
    }

}
