/*
 * Drives an enemy that walks toward a target object, attacks it in timed melee or ranged bursts,
 * jumps at a random period and plays banter and death sounds. Awake builds the blood particle
 * effect and the animation set for the chosen variant, and finds or adds physics, animated sprite
 * and stats components on the parent. Initialize must follow Awake: it looks up the target's
 * Player component and ties the particle effect to the stats damage event. Each Update advances
 * timers and runs ProcessAI only while both sides are alive. ProcessAI and Jump feed velocity into
 * the physics component, and Update then picks the animation and applies damage once per attack
 * state.
 */
using System;
using Zxenlib;
using Zxenlib.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zxenlib.ParticleSystem;
using System.Collections.Generic;

namespace LudumDare33
{
    public class AiActorComponent : ObjectComponent
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent">parent of 'this'.</param>
        public AiActorComponent(GameObject parent, GameObject player, bool isMelee)
            : base(parent)
        {

            _parentTransform = parent.Transform;
            this.IsMelee = isMelee;
            this._target = player;            
            // Random.Next(5, 60) yields a whole number of seconds from 5 to 59, so each actor
            // jumps on its own fixed period.
            this._thisRandomJumpTime = ZxGame.Instance.Random.Next(5, 60);

            // Banter uses the same 5 to 59 second range, drawn separately from the jump period.
            this._banterInterval = ZxGame.Instance.Random.Next(5,60);
        }

        #region Run Variables

        private readonly Transform _parentTransform;
        private PhysicsComponent _physComp;
        private AnimatedSpriteComponent _animComp;

        private GameObject _target;
        private Player _player;

        private ParticleSystem _hitEffect;

        public StatsComponent Stats { get; set; }
        public bool IsMelee = false;

        public bool IsJumping { get; set; }
        public bool WasJumping { get; private set; }
        public float JumpTime { get; private set; }

        /// <summary>
        /// Always 1 or -1 and passed with every animation change; ProcessAI sets it last from where
        /// the target stands against this actor's left edge.
        /// </summary>
        int _facing = 1;

        float _minRandomJumpTime = 15;
        float _maxRandomJumpTime = float.MaxValue;

        private Animation _runAnimation;
        private Animation _idleAnimation;
        private Animation _jumpAnimation;
        private Animation _attackAnimation;
        private Animation _deathAnimation;
        #endregion

        #region Jump Vars

        /// <summary>
        /// Counts seconds since the last jump request and returns to zero each time it reaches
        /// _thisRandomJumpTime.
        /// </summary>
        float _randomJumpTimer = 0;
        float _thisRandomJumpTime;
        /// <summary>
        /// Guards the death sound so it plays on the first dead Update only.
        /// </summary>
        bool _deathPlayed = false;


        /// <summary>
        /// The jump constants feed the launch formula in Jump. MoveAcceleration times the move
        /// factor and deltaTime gives the per-frame horizontal velocity, which is capped at
        /// MaxMoveSpeed.
        /// </summary>
        const float MaxJumpTime = 0.45f;
        const float JumpLaunchVelocity = -3500f;
        const float JumpControlPower = 0.14f;  // 0% to 100%
        const float MoveAcceleration = 13000f;

        /// <summary>
        /// The maximum move speed when in the air.
        /// </summary>
        const float MaxMoveSpeed = 1750.0f;

        #endregion

        #region Private Combat Vars

        /// <summary>
        /// Set in ProcessAI when an attack starts and cleared in Update once _attackTimer reaches
        /// AttackTime.
        /// </summary>
        private bool _isAttacking { get; set; }
        public float AttackTime = 0.5f; //how long the attack state will last.

        /// <summary>
        /// Must reach _atkCooldown, one second, before a new attack can start, and is reset when
        /// one does.
        /// </summary>
        private float _cooldownTimer = 0;
        private float _attackTimer = 0;
        float _atkCooldown = 1;

        /// <summary>
        /// Both ranges are compared with the distance between bounds centres: melee actors stop and
        /// strike within 60, ranged ones within 250.
        /// </summary>
        float _meleeAttackRange = 60;
        float _rangedAttackRange = 250;

        bool _didAttack = false; //use this so we can only attack one once during a single attack state.
        #endregion


        #region Mindless Banter
        private float _banterInterval;
        private float _banterTimer;
        #endregion

        public override void Awake()
        {
            base.Awake();

            // The blood effect is created stopped and non-looping; Initialize subscribes its Play
            // to the stats damage event, so it bursts on each hit.
            List<string> hitParts = new List<string>();
            hitParts.Add("blood");
            
            _hitEffect = new ParticleSystem(this.Parent, hitParts, "effects", this.Transform.Position, 25);
            this.Parent.AddComponent(_hitEffect);
            
            _hitEffect.ParticleMaxVelocityX = 250;
            _hitEffect.ParticleMinVelocityX = -250;
            _hitEffect.ApplyGravity = true;
            _hitEffect.Loop = false;
            _hitEffect.ParticleTimeToLive = 0.5f;
            _hitEffect.Stop();

            // Melee actors use the redbro atlas with one attack frame and a 0.5 second attack
            // state; ranged actors use bluebro with two attack frames and a 0.15 second state.
            if (IsMelee)
            {
                List<string> idleParts = new List<string>();
                idleParts.Add("Idle_0");
                idleParts.Add("Idle_1");
                idleParts.Add("Idle_2");
                this._idleAnimation = Animation.AnimationFactory(idleParts, "redbro", 0.25f, 1, true);

                List<string> runParts = new List<string>();
                runParts.Add("Run_0");
                runParts.Add("Run_1");
                runParts.Add("Run_2");
                this._runAnimation = Animation.AnimationFactory(runParts, "redbro", 0.1f, 1, true);

                List<string> deathParts = new List<string>();
                deathParts.Add("Dead_0");
                this._deathAnimation = Animation.AnimationFactory(deathParts, "redbro", 0.5f, 1, false);

                List<string> attackParts = new List<string>();
                attackParts.Add("Attack_0");
                this._attackAnimation = Animation.AnimationFactory(attackParts, "redbro", 0.5f, 1, false);

                List<string> jumpParts = new List<string>();
                jumpParts.Add("Jump_0");
                this._jumpAnimation = Animation.AnimationFactory(jumpParts, "redbro", 0.5f, 1, true);

                this.AttackTime = 0.5f;
                
            }
            else
            {
                List<string> idleParts = new List<string>();
                idleParts.Add("Idle_0");
                idleParts.Add("Idle_1");
                idleParts.Add("Idle_2");
                this._idleAnimation = Animation.AnimationFactory(idleParts, "bluebro", 0.25f, 1, true);

                List<string> runParts = new List<string>();
                runParts.Add("Run_0");
                runParts.Add("Run_1");
                runParts.Add("Run_2");
                this._runAnimation = Animation.AnimationFactory(runParts, "bluebro", 0.1f, 1, true);

                List<string> deathParts = new List<string>();
                deathParts.Add("Dead_0");
                this._deathAnimation = Animation.AnimationFactory(deathParts, "bluebro", 0.5f, 1, false);

                List<string> attackParts = new List<string>();
                attackParts.Add("Attack_0");
                attackParts.Add("Attack_1");
                this._attackAnimation = Animation.AnimationFactory(attackParts, "bluebro", 0.1f, 1, false);

                List<string> jumpParts = new List<string>();
                jumpParts.Add("Jump_0");
                this._jumpAnimation = Animation.AnimationFactory(jumpParts, "bluebro", 0.5f, 1, true);

                this.AttackTime = 0.15f;
            }

            // Physics, animation and stats components already on the parent are reused, and only
            // missing ones are created.
            this._physComp = this._parentTransform.Parent.GetComponentOfType<PhysicsComponent>();
            if (this._physComp == null)
            {
                this._physComp = new PhysicsComponent(this.Parent, World.Instance);
                this.Parent.AddComponent(_physComp);
            }

            // These settings are applied even to a reused physics component, so the actor always
            // falls under gravity and collides with the world.
            this._physComp.IsKinematic = false;
            this._physComp.ApplyGravity = true;
            this._physComp.CheckAgainstWorld = true;

            this._animComp = this._parentTransform.Parent.GetComponentOfType<AnimatedSpriteComponent>();
            if (this._animComp == null)
            {
                this._animComp = new AnimatedSpriteComponent(this.Parent, _idleAnimation);
                this.Parent.AddComponent(this._animComp);
            }

            // Starts in idle, facing right, because _facing is still 1 here.
            this._animComp.ChangeAnimation(_idleAnimation, _facing);

            this.Stats = this._parentTransform.Parent.GetComponentOfType<StatsComponent>();
            if (this.Stats == null)
            {
                this.Stats = new StatsComponent(this.Parent, 10000, 1000, true);
                this.Parent.AddComponent(this.Stats);
            }

            _atkCooldown = 1;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The target is expected to carry a Player component, and Update reads that
            // component's Stats every frame.
            this._player = _target.GetComponentOfType<Player>();
            // This subscription is made here rather than in Awake because both _hitEffect and
            // Stats are assigned in Awake.
            Stats.TookDamage += _hitEffect.Play;
        }

        public override void Update(float deltaTime)
        {
            // The banter timer is checked before the alive test, so banter keeps its schedule
            // whether or not this actor lives.
            _banterTimer += deltaTime;
            if (_banterTimer >= _banterInterval)
            {
                SFXManager.Instance.PlayRandomBanter();
                _banterTimer = 0;
            }

            if (!Stats.IsAlive && !_deathPlayed)
            {
                // Random.Next(0, 3) gives 0, 1 or 2, so the effect name is dead00, dead01 or
                // dead02.
                String deadsound = "dead0" + ZxGame.Instance.Random.Next(0, 3);
                SFXManager.Instance.PlayEffect(deadsound);
                _deathPlayed = true;
            }
            
            if (Stats.IsAlive)
            {
                // Both combat timers advance only while this actor is alive.
                this._attackTimer += deltaTime;
                this._cooldownTimer += deltaTime;

                // The attack state ends once AttackTime passes. _attackTimer also runs between
                // attacks, so it is reset when an attack starts.
                if (this._attackTimer >= this.AttackTime)
                {
                    this._isAttacking = false;
                    this._attackTimer = 0.00f; //attack lasts for _x seconds
                }
    
                // Once the player is dead, no movement, jump or new attack is processed, but
                // animation selection below still runs.
                if (_player.Stats.IsAlive)
                {
                    ProcessAI(deltaTime);
                }

                // Ground animations are chosen only when no jump was requested this frame and the
                // body touches ground; any airborne frame shows the jump animation.
                if (!IsJumping && _physComp.IsOnGround)
                {
                    if (!_isAttacking)
                    {
                        // A horizontal speed at or below 0.02 in either direction counts as
                        // standing; for example, a drift of 0.01 shows idle.
                        if (Math.Abs(this._parentTransform.Velocity.X) - 0.02f > 0)
                        {
                            _animComp.ChangeAnimation(_runAnimation, _facing);
                        }
                        else
                        {
                            _animComp.ChangeAnimation(_idleAnimation, _facing);
                        }
                    }

                    if (_isAttacking)
                    {
                        this._animComp.ChangeAnimation(_attackAnimation, _facing);
                        if (!_didAttack)
                        {
                            // The 1000 damage lands once per attack state, on its first frame
                            // spent on the ground; ProcessAI clears _didAttack when the next
                            // attack starts.
                            _target.GetComponentOfType<StatsComponent>().TakeDamage(1000);
                            _didAttack = true;
                        }
                    }
                }
                else if (!_physComp.IsOnGround)
                {
                    _animComp.ChangeAnimation(_jumpAnimation, _facing);
                }
            }


            else
            {
                // Switches only when the death animation is not already current, so
                // ChangeAnimation is called for it just once.
                if (!Stats.IsAlive && this._animComp.Animation.Id != _deathAnimation.Id)
                {
                    this._animComp.ChangeAnimation(_deathAnimation, _facing);
                }
            }
            
            // Clearing the flag here makes a jump request from ProcessAI last exactly one Update,
            // so Jump acts on it for a single frame and resets JumpTime on the next.
            IsJumping = false;
        }

        public void ProcessAI(float deltaTime)
        {
            // The move factor is ±1 for melee and ±1.5 for ranged, and stays 0 inside attack range
            // so the actor halts there.
            float x = 0;
            Vector2 velocity = new Vector2(0, 0);
            
            float distance = Vector2.Distance(this._parentTransform.Bounds.Center.ToVector2(), this._target.Transform.Bounds.Center.ToVector2());
                                   
            //Normal Movement
            if (IsMelee)
            {
                if (distance > _meleeAttackRange)
                {
                    if (this._target.Transform.Position.X < this._parentTransform.Position.X)
                    {
                        x = -1; _facing = -1;
                    }
                    else
                    {
                        x = 1; _facing = 1;
                    }
                }

                //Attack
                if ((distance <= _meleeAttackRange) && _cooldownTimer >= _atkCooldown && !_isAttacking)
                {
                    // An attack starts only inside range, at least one second after the last one
                    // began, and when none is running; clearing _didAttack lets Update deal its
                    // damage.
                    this._isAttacking = true;
                    _didAttack = false;
                    this._cooldownTimer = 0;
                    this._attackTimer = 0;

                    // Next(1, 3) picks 1 or 2, giving hit1 or hit2.
                    int sound = ZxGame.Instance.Random.Next(1, 3);
                    SFXManager.Instance.PlayEffect("hit" + sound);
                }
            }
            else
            {
                if (distance > _rangedAttackRange)
                {
                    if (this._target.Transform.Position.X < this._parentTransform.Position.X)
                    {
                        x = -1.5f; _facing = -1;
                    }
                    else
                    {
                        x = 1.5f; _facing = 1;
                    }
                }

                //Attack
                if ((distance <= _rangedAttackRange) && _cooldownTimer >= _atkCooldown && !_isAttacking)
                {
                    this._isAttacking = true;
                    _didAttack = false;
                    this._cooldownTimer = 0;
                    this._attackTimer = 0;
                    // Next(1, 3) picks 1 or 2, giving gunshot1 or gunshot2.
                    int sound = ZxGame.Instance.Random.Next(1, 3);
                    SFXManager.Instance.PlayEffect("gunshot" + sound);
                }
            }
            //Random Jumping
            this._randomJumpTimer += deltaTime;
            // With a period of 12 seconds, the timer requests a jump once it passes 12, then
            // restarts from zero and drops any time beyond 12.
            if (_randomJumpTimer >= _thisRandomJumpTime)
            {
                //Right now they just jump every once and a while
                this.IsJumping = true;
                _randomJumpTimer = 0;
            }

            // This overrides the facing set above by comparing the target's X with this actor's
            // left edge, so a target overlapping the actor counts as being to the right.
            if (_target.Transform.Position.X < Transform.Bounds.Left)
            {
                _facing = -1;
            }
            else
            {
                _facing = 1;
            }

            // For example, melee x = 1 at deltaTime 0.016 gives 208, and ranged x = 1.5 gives 312.
            // The clamp to 1750 only matters for frames longer than about 0.135 s (melee) or 0.09
            // s (ranged).
            velocity.X = x * MoveAcceleration * deltaTime;
            velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            _physComp.AddModifiedVelocity(velocity);
            Jump(deltaTime);
        }

        private void Jump(float deltaTime)
        {
            Vector2 velocity = new Vector2(0, 0);

            if (this.IsJumping)
            {
                // A jump starts only from the ground and only when the previous frame had no
                // request; once JumpTime is positive, it keeps accruing while IsJumping holds.
                if ((!this.WasJumping && _physComp.IsOnGround) || this.JumpTime > 0)
                {
                    if (this.JumpTime == 0)
                    {
                        // The jump sound plays when the jump begins, while JumpTime is still zero.
                        SFXManager.Instance.PlayEffect("bro");
                    }

                    this.JumpTime += deltaTime;
                }

                if (0 < this.JumpTime && JumpTime <= MaxJumpTime)
                {
                    // The vector starts from the negated current vertical speed and then adds the
                    // launch term. For example, JumpTime 0.016 gives (0.016/0.45)^0.14 ≈ 0.627, so
                    // the term is -3500 × 1.373 ≈ -4805.
                    velocity.Y = -_parentTransform.Velocity.Y;
                    velocity.Y += JumpLaunchVelocity * (2f - (float)Math.Pow((this.JumpTime / MaxJumpTime), JumpControlPower));
                }

                else
                {
                    // Past MaxJumpTime, or when no jump could start, JumpTime returns to zero so
                    // the next request begins fresh.
                    this.JumpTime = 0;
                }
            }
            else
                this.JumpTime = 0;

            // Records this frame's request so the next call can tell a fresh request from a held
            // one.
            WasJumping = IsJumping;
            // Runs on every AI frame; when no jump applies, the vector passed is zero.
            _physComp.AddModifiedVelocity(velocity);
        }
    }
}
