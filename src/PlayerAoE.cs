/*
 * Runs a short-lived area attack that damages every bro alive when it starts, with no collision
 * test. AoeObjectFactory creates the object, adds this component and sets the object's width.
 * Awake adds a sprite, flipped for leftward attacks. Initialize snapshots the living bros and
 * plays the shot sound. Each Update resizes the sprite's destination rectangle, deals damage on a
 * 0.1 s tick, and destroys the object once 0.95 s have passed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib;
using Zxenlib.Graphics;
using System.Collections.Generic;

namespace LudumDare33
{
    public class PlayerAoE : ObjectComponent
    {
        #region Fields

        private Player _player;
        private SpriteComponent _spriteComp;
        private int _direction;
        private float _timer;
        private float _lifeTime = 0.95f;
        private float _tickTimer;
        private float _damageTick = 0.1f;
        /// <summary>
        /// This list is filled once in Initialize. Bros spawned later are never hit, while bros
        /// that die later stay listed, and TakeDamage ignores them because it checks IsAlive.
        /// </summary>
        private List<AiActorComponent> _livingDudes;

        #endregion Fields

        #region Properties

        public int Damage { get; set; }

        #endregion Properties
        //Constructor(s)
        public PlayerAoE(GameObject parent, Player player, int direction)
            : base(parent)
        {
            _player = player;

            _direction = direction;

            // Damage is 180% of the creator's attack power, truncated, so an attack power of 100
            // gives 180.
            Damage = (int)(_player.Stats.CurrentAttackPower * 1.8f);

            _livingDudes = new List<AiActorComponent>();
        }
        #region Methods

        public override void Awake()
        {
            base.Awake();

            _spriteComp = new SpriteComponent(Parent, "MegablastBody", "effects");
            Parent.AddComponent(_spriteComp);

            if (_direction < 0)
            {
                _spriteComp.Sprite.SpriteEffects = SpriteEffects.FlipHorizontally;
            }

            _spriteComp.DoesUpdate = false;
        }

        public override void Initialize()
        {
            //grab references to living dudes
            foreach (var bro in GameManager.Instance.LivingBros)
            {
                if (bro.Stats.IsAlive)
                {
                    _livingDudes.Add(bro);
                }

            }
            SFXManager.Instance.PlayEffect("aoeshot");
        }

        public override void Update(float deltaTime)
        {

            if (_direction < 0)
            {

                _spriteComp.Sprite.DestinationRect = new Rectangle((int)Transform.Position.X, (int)Transform.Position.Y,
                                                                 (int)_player.Transform.Position.X, _spriteComp.Sprite.SourceRect.Height);
            }
            else
            //render the thing with different scaling.
            {
                _spriteComp.Sprite.DestinationRect = new Rectangle((int)Transform.Position.X, (int)Transform.Position.Y,
                                                               (int)Transform.Size.X, _spriteComp.Sprite.SourceRect.Height);
            }

            _timer += deltaTime;

            //apply damage at 10 tick marks.
            _tickTimer += deltaTime;
            // Damage lands once per tick on every listed bro. Resetting to 0 drops any overshoot,
            // so frames add up toward the next tick afresh. A bro's own InvulnerabilityTime (0.5 s
            // by default) makes TakeDamage ignore ticks that come too soon after its last accepted
            // hit.
            if (_tickTimer >= _damageTick)
            {
                foreach (var bro in _livingDudes)
                {
                    bro.Stats.TakeDamage(Damage);
                }
                _tickTimer = 0;
            }
            // The lifetime is checked after the damage step, so the final frame can still deal a
            // tick before the object is destroyed.
            if (_timer >= _lifeTime)
            {
                GameObject.Destroy(Parent);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Drops the references to the bros' components when this component is disposed.
            _livingDudes.Clear();


        }

        public static GameObject AoeObjectFactory(Vector2 position, Vector2 size, Player creator,
                                                 int direction)
        {
            var aoe = GameObject.Create();
            aoe.Transform.Position = position;
            aoe.AddComponent(new PlayerAoE(aoe, creator, direction));
            aoe.Tag = "aoeAttack";

            //Change horiz. size to the width of the area of the aoe.
            aoe.Transform.Size = new Vector2(size.X, aoe.Transform.Size.Y);
            return aoe;
        }

        #endregion Methods
    }
}
