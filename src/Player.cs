/*
 * Drives the player character as a component on its GameObject. On each frame while alive, it
 * reads the arrow keys for horizontal acceleration through a PhysicsComponent and A, S and D for
 * melee, ranged and area attacks, then picks the animation and spawns damage objects. Each attack
 * has a cooldown timer advanced by ProcessCooldowns and a spawned flag that allows one damage
 * object until the flag is re-armed. An attack lasts AttackTime seconds, during which movement and
 * other attacks are blocked. Awake builds particles, animations and components, Initialize needs a
 * StatsComponent already on the object, and after death explosions are spawned around the body for
 * a while.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;
using System.Linq;
using Zxenlib;
using Zxenlib.Graphics;
using Zxenlib.ParticleSystem;

namespace LudumDare33
{
    /// <summary>
    /// Simple platforming entity controlled by the player
    /// </summary>
    public class Player : ObjectComponent
    {
        private PhysicsComponent _physComp;
        AnimatedSpriteComponent _animComp;
        ParticleSystem _hitEffect;

        // Left/right 
        const float MoveAcceleration = 13000.0f;
        /// <summary>
        /// ProcessInput clamps the velocity it adds each frame to this value.
        /// </summary>
        const float MaxMoveSpeed = 1750.0f;
        public StatsComponent Stats { get; private set; }

        /// <summary>
        /// 1 faces right and -1 faces left. It is passed to the animations and attack factories and
        /// decides which bounds edge attacks spawn from.
        /// </summary>
        int _facing = 1;

        /// <summary>
        /// Length in seconds of the current attack window. ProcessInput sets it to the chosen
        /// attack's length, and Update sets it back to 1 when the window ends.
        /// </summary>
        public float AttackTime = 1.0f;
        float _meleeAttackTime = 0.1f;

        bool _isAttacking { get; set; }
        bool _isMelee;
        bool _isRange;
        bool _isAoe;

        float _attackTimer;
        float _meleeTimer;
        /// <summary>
        /// GameManager reads these public cooldown and timer pairs to fill its cooldown icons. An
        /// attack can start once its timer has reached its cooldown.
        /// </summary>
        public float MeleeCooldown = 0.4f;
        public float MeleeCooldownTimer;
        // --damagespawner
        private bool _damageSpawnerSpawned;
        private float _rangeAttackTime = 0.3f;
        private float _rangeTimer;
        public float RangeCooldown = 1f;
        public float RangeCooldownTimer;
        private bool _rangeDamageSpawnerSpawned;
        private float _aoeAttackTime = 2.0f;
        private float _aoeTimer;
        public float AoeCooldown = 10f;
        public float AoeCooldownTimer;
        private bool _aoeDamageSpawnerSpawned;

        // For animation
        Animation _runAnimation;
        Animation _idleAnimation;
        Animation _rangeAttackAnimation;
        Animation _meleeAttackAnimation;
        Animation _aoeAttackAnimation;
        Animation _deathAnimation;

        /// <summary>
        /// Timers start equal to their cooldowns, so all three attacks are available on the first
        /// frame.
        /// </summary>
        public Player(GameObject parent) : base(parent)
        {
            RangeCooldownTimer = RangeCooldown;
            MeleeCooldownTimer = MeleeCooldown;
            AoeCooldownTimer = AoeCooldown;
        }

        public override void Awake()
        {
            base.Awake();
            // Setup particles
            List<string> sparkOptions = new List<string>();
            sparkOptions.Add("spark");
            // 25 spark particles fly at up to 500 in each axis and live 0.25 s. The system is
            // stopped and does not loop, so it plays a single burst each time Initialize's
            // TookDamage hook calls Play.
            _hitEffect = new ParticleSystem(this.Parent, sparkOptions, "effects", Transform.Position, 25);
            Parent.AddComponent(_hitEffect);
            _hitEffect.ParticleMaxVelocityX = 500;
            _hitEffect.ParticleMinVelocityX = -500;
            _hitEffect.ParticleMaxVelocityY = 500;
            _hitEffect.ParticleMinVelocityY = -500;
            _hitEffect.Loop = false;
            _hitEffect.ParticleTimeToLive = 0.25f;
            _hitEffect.Stop();

            // Setup animations
            List<string> idleList = new List<string>();
            idleList.Add("Idle_0");
            idleList.Add("Idle_1");
            idleList.Add("Idle_2");
            idleList.Add("Idle_3");
            idleList.Add("Idle_4");
            _idleAnimation = Animation.AnimationFactory(idleList, "robot", 0.25f, 1, true);

            List<string> runningList = new List<string>();
            runningList.Add("Run_0");
            runningList.Add("Run_1");
            runningList.Add("Run_2");
            runningList.Add("Run_3");
            runningList.Add("Run_4");
            _runAnimation = Animation.AnimationFactory(runningList, "robot", 0.1f, 1, true);

            List<string> rangeList = new List<string>();
            rangeList.Add("RangeAttack_0");
            rangeList.Add("RangeAttack_1");
            rangeList.Add("RangeAttack_2");
            rangeList.Add("RangeAttack_3");
            _rangeAttackAnimation = Animation.AnimationFactory(rangeList, "robot", 0.1f, 1, false);
            // Each attack length is replaced by its animation's total time, so an attack window
            // ends when its animation does.
            _rangeAttackTime = _rangeAttackAnimation.AnimationTime;

            List<string> meleeList = new List<string>();
            meleeList.Add("MeleeAttack_0");
            meleeList.Add("MeleeAttack_1");
            meleeList.Add("MeleeAttack_2");
            meleeList.Add("MeleeAttack_3");
            _meleeAttackAnimation = Animation.AnimationFactory(meleeList, "robot", 0.1f, 1, false);
            _meleeAttackTime = _meleeAttackAnimation.AnimationTime;

            List<string> aoeList = new List<string>();
            aoeList.Add("AOEAttack_0");
            aoeList.Add("AOEAttack_1");
            _aoeAttackAnimation = Animation.AnimationFactory(aoeList, "robot", 1.1f, 1, false);
            _aoeAttackTime = _aoeAttackAnimation.AnimationTime;

            Parent.GetComponentOfType<PhysicsComponent>();
            if (_physComp == null)
            {
                _physComp = new PhysicsComponent(this.Parent, World.Instance);
                Parent.AddComponent(_physComp);
            }
            _physComp.IsKinematic = false;
            // An existing sprite component is reused; otherwise one is created that starts on the
            // idle animation.
            _animComp = Parent.GetComponentOfType<AnimatedSpriteComponent>();
            if (_animComp == null)
            {
                _animComp = new AnimatedSpriteComponent(this.Parent, _idleAnimation);
                Parent.AddComponent(_animComp);
            }

            _animComp.ChangeAnimation(_idleAnimation, _facing);
        }

        /// <summary>
        /// Runs after Awake has created _hitEffect. A StatsComponent must already be on the parent
        /// (GameManager adds it before Player), or Stats is null when TookDamage is subscribed.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Stats = this.Parent.GetComponentOfType<StatsComponent>();
            Stats.TookDamage += _hitEffect.Play;
        }

        public override void Update(float deltaTime)
        {
            if (Stats.IsAlive)
            {
                ProcessInput(deltaTime);
                ProcessCooldowns(deltaTime);

                // The attack timer also runs while no attack is active, wrapping every second,
                // which is why starting an attack sets it back to zero. When it reaches
                // AttackTime, all attack flags clear and AttackTime returns to its 1 s default.
                _attackTimer += deltaTime;
                if (_attackTimer >= AttackTime)
                {
                    _isAttacking = false;
                    _attackTimer = 0.0f;
                    AttackTime = 1.0f;
                    _isMelee = false;
                    _isRange = false;
                    _isAoe = false;
                }

                // Run or idle is chosen only on the ground outside an attack, and a horizontal
                // speed above 0.02 counts as running. While airborne and not attacking, the
                // current animation is left as it is.
                if (_physComp.IsOnGround && !_isAttacking)
                {
                    if (Math.Abs(Transform.Velocity.X) - 0.02f > 0)
                    {
                        _animComp.ChangeAnimation(_runAnimation, _facing);
                    }
                    else
                    {
                        _animComp.ChangeAnimation(_idleAnimation, _facing);
                    }
                }
                else if (_isAttacking)
                {
                    if (_isMelee)
                    {
                        // ProcessInput presets _meleeTimer to the attack length, so this check
                        // passes on the attack's first frame.
                        _meleeTimer += deltaTime;
                        if (_meleeTimer >= _meleeAttackTime)
                        {
                            // Damage starts at the right edge when facing right and at the left
                            // edge when facing left, at the player's Y.
                            Vector2 pos = new Vector2(Transform.Bounds.Right, Transform.Position.Y);
                            if (_facing < 0)
                            {
                                pos.X = Transform.Bounds.X;
                            }

                            // The hitbox spawns only when the melee animation is on frame 1 and
                            // none has spawned since the cooldown last elapsed. ProcessCooldowns
                            // clears _damageSpawnerSpawned once MeleeCooldownTimer reaches
                            // MeleeCooldown.
                            if (!_damageSpawnerSpawned && _meleeAttackAnimation.CurrentIndex == 1)
                            {
                                PlayerMeleeAttack.MeleeObjectFactory(pos, this, _facing);
                                _damageSpawnerSpawned = true;
                                _meleeTimer = 0f;
                            }
                            _animComp.ChangeAnimation(_meleeAttackAnimation, _facing);
                        }
                    }
                    if (_isRange)
                    {
                        _rangeTimer += deltaTime;
                        if (_rangeTimer >= _rangeAttackTime)
                        {
                            Vector2 pos = new Vector2(Transform.Bounds.Right, Transform.Position.Y);
                            if (_facing < 0)
                            {
                                pos.X = Transform.Bounds.X;
                            }

                            // Same pattern as melee: the blaster ball fires on animation frame 3,
                            // at most once until RangeCooldownTimer reaches RangeCooldown.
                            if (!_rangeDamageSpawnerSpawned && _rangeAttackAnimation.CurrentIndex == 3)
                            {
                                BlasterBall.BlasterFactory(pos, this, _facing);
                                _rangeDamageSpawnerSpawned = true;
                                _rangeTimer = 0f;
                            }
                            _animComp.ChangeAnimation(_rangeAttackAnimation, _facing);
                        }
                    }
                    if (_isAoe)
                    {
                        _aoeTimer += deltaTime;
                        if (_aoeTimer >= _aoeAttackTime)
                        {
                            // Get the offset for half the player's bounding box
                            int offsetY = _aoeAttackAnimation[1].SourceRect.Height / 2 + 12;

                            // Damage spawner moves to left and right
                            Vector2 moveLeft = new Vector2(3000f, 0f);
                            Vector2 moveRight = new Vector2(3000f, 0f);

                            // Start spawn from player init position
                            Vector2 leftStart = new Vector2(0 - (_aoeAttackAnimation[1].SourceRect.Width / 2), Transform.Position.Y - offsetY);
                            Vector2 rightStart = new Vector2(Transform.Bounds.Right - 5, Transform.Position.Y - offsetY);
                            rightStart.X = Transform.Position.X + _aoeAttackAnimation[1].SourceRect.Width / 2;
                            // Two area objects spawn together on frame 1, one with direction -1
                            // and one with 1, each given the 3000 horizontal vector. The flag then
                            // holds until AoeCooldownTimer reaches the area animation length.
                            if (!_aoeDamageSpawnerSpawned && _aoeAttackAnimation.CurrentIndex == 1)
                            {
                                PlayerAoE.AoeObjectFactory(leftStart, moveLeft, this, -1);
                                PlayerAoE.AoeObjectFactory(rightStart, moveRight, this, 1);
                                _aoeDamageSpawnerSpawned = true;
                                _aoeTimer = 0f;
                            }
                            _animComp.ChangeAnimation(_aoeAttackAnimation, _facing);
                        }
                    }
                }                
            }
            else if(!Stats.IsAlive)
            {
                // An explosion spawns every 0.5 s during the first 8 s after death, about 16 in
                // all, at random points within 20 pixels around the bounds. After that the timers
                // keep counting but nothing more spawns.
                _deathAnimTimer += deltaTime;
                _deathAnimStopTimer += deltaTime;
                if (_deathAnimStopTimer <= _deathAnimStopTime)
                {
                    if (_deathAnimTimer >= _deathAnimRate)
                    {
                        Explosion.ExplosionFactory(new Vector2(ZxGame.Instance.Random.Next(Transform.Bounds.Left - 20, Transform.Bounds.Right + 20), ZxGame.Instance.Random.Next(Transform.Bounds.Top - 20, Transform.Bounds.Bottom + 20)));
                        _deathAnimTimer = 0f;
                    }
                }
            }
        }

        private float _deathAnimTimer;
        private float _deathAnimStopTimer;
        private float _deathAnimRate = 0.5f;
        private float _deathAnimStopTime = 8f;

        public void ProcessInput(float deltaTime)
        {
            float movement = 0.0f;

            Vector2 addedVelocity = new Vector2(0.0f, 0.0f);

            // Right is checked after Left, so holding both moves right. Movement and facing are
            // ignored during an attack.
            if (Input.GetKey(Keys.Left) && !_isAttacking)
            {
                movement = -1.0f;
                _facing = -1;
            }

            if (Input.GetKey(Keys.Right) && !_isAttacking)
            {
                movement = 1.0f;
                _facing = 1;
            }

            // Attacks are checked in A, S, D order and each sets _isAttacking, so only the first
            // ready one starts in a frame. A and S use GetKey, so holding them repeats the attack
            // whenever the cooldown allows. D uses GetKeyDown.
            if (Input.GetKey(Keys.A) && !_isAttacking && MeleeCooldownTimer >= MeleeCooldown)
            {
                _isAttacking = true;
                _attackTimer = 0f;
                _isMelee = true;
                AttackTime = _meleeAttackTime;
                MeleeCooldownTimer = 0f;
                // Spawn damage spawner
                _meleeTimer = _meleeAttackTime;
            }

            if (Input.GetKey(Keys.S) && !_isAttacking && RangeCooldownTimer >= RangeCooldown)
            {
                _isAttacking = true;
                _attackTimer = 0f;
                _isRange = true;
                AttackTime = _rangeAttackTime;
                _rangeTimer = _rangeAttackTime;
                RangeCooldownTimer = 0f;
                SFXManager.Instance.PlayEffect("shot1");
            }


            if (Input.GetKeyDown(Keys.D) && !_isAttacking && AoeCooldownTimer >= AoeCooldown)
            {
                _isAttacking = true;
                _attackTimer = 0f;
                _isAoe = true;
                _aoeTimer = _aoeAttackTime;
                AttackTime = _aoeAttackTime;
                AoeCooldownTimer = 0f;
                SFXManager.Instance.PlayEffect("aoecharge");
            }

            // Important force calc
            addedVelocity.X = (movement * MoveAcceleration) * deltaTime;
            addedVelocity.X = MathHelper.Clamp(addedVelocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            
            // Add the addedVelocity to our velocity
            _physComp.AddModifiedVelocity(addedVelocity);
        }

        /// <summary>
        /// Timers keep growing past their cooldowns, and reaching the threshold only re-arms the
        /// matching spawned flag. The area flag is re-armed once its timer reaches the area
        /// animation length.
        /// </summary>
        private void ProcessCooldowns(float time)
        {
            RangeCooldownTimer += time;
            if (RangeCooldownTimer >= RangeCooldown)
            {
                _rangeDamageSpawnerSpawned = false;
            }

            MeleeCooldownTimer += time;
            if (MeleeCooldownTimer >= MeleeCooldown)
            {
                _damageSpawnerSpawned = false;
            }

            AoeCooldownTimer += time;
            if (AoeCooldownTimer >= _aoeAttackTime)
            {
                _aoeDamageSpawnerSpawned = false;
            }
        }

        public void NewWave()
        {
            Stats.CurrentHealth = Stats.MaxHealth;
        }
    }
}
