/*
 * Holds health, attack and level data for a character and raises events on damage, healing and
 * resurrection. _damageTimer starts at 0, so TakeDamage ignores hits until Update has accumulated
 * InvulnerabilityTime seconds, and again after each accepted hit. Each level-up raises attack and
 * health by amounts that grow with the cube of each stat level. MaxHealth and CurrentAttackPower
 * just mirror the base values.
 */
using Zxenlib;
using System;

namespace LudumDare33
{
    public class StatsComponent : ObjectComponent
    {
        #region delegate / events
        public delegate void DamageEvent();
        public event DamageEvent TookDamage;
        public void OnTookDamage()
        {
            if (TookDamage != null)
            {
                TookDamage();
            }
        }

        public delegate void HealEvent();
        public event HealEvent GainedHealth;
        public void OnGainedHealth()
        {
            if (GainedHealth != null)
            {
                GainedHealth();
            }
        }

        public delegate void ResurrectEvent();
        public event ResurrectEvent Resurrected;
        public void OnResurrected()
        {
            if (Resurrected != null)
            {
                Resurrected();
            }
        }
        #endregion

        #region fields

        /// <summary>
        /// Seconds since the last accepted hit, counted from creation before the first one.
        /// </summary>
        private float _damageTimer;

        #endregion fields
        #region Properties

        public int CurrentHealth { get; set; }
        public int MaxHealth => Basehealth;

        public int Basehealth { get; set; }
        public int CurrentAttackPower => BaseAttackPower;

        public int AtkChangeThisLevel { get; private set; }
        public int HealthChangeThisLevel { get; private set; }

        public int BaseAttackPower { get; set; }
        public int HealthStatLevel { get; set; }
        public int AttackStatLevel { get; set; }
        public int CharacterLevel { get; set; }
        public int AttributePoint { get; set; }
        /// <summary>
        /// If not using onUpdate, invulnerability timer will be altered whenver this object would be damaged.
        /// This may lead to unattended ability by ignoring damage.
        /// </summary>
        public float InvulnerabilityTime { get; set; }
        public bool IsAlive { get; set; }
        public bool IsNpc { get; private set; }
        #endregion Properties

        #region Constructors

        public StatsComponent(GameObject parent, int baseHealth,
                              int baseAttack, bool isNpc)
            : base(parent)
        {
            CurrentHealth = baseHealth;
            Basehealth = baseHealth;
            BaseAttackPower = baseAttack;
            CharacterLevel = 1;
            HealthStatLevel = 5;
            AttackStatLevel = 5;
            InvulnerabilityTime = 0.5f;
            IsAlive = true;
            IsNpc = isNpc;

        }
        #endregion constructors

        #region Methods
        public override void Update(float deltaTime)
        {
            _damageTimer += deltaTime;
            // Caps the growing timer far below float overflow; setting it to InvulnerabilityTime
            // keeps the component able to take the next hit.
            if (_damageTimer >= float.MaxValue / 50)
            {
                _damageTimer = InvulnerabilityTime;
            }
        }

        public void TakeDamage(int damage)
        {
            // Hits inside the window are dropped without any event. Health can go below 0, and
            // TookDamage fires before IsAlive turns false, so handlers on a lethal hit still see
            // IsAlive as true.
            if (IsAlive && _damageTimer >= InvulnerabilityTime)
            {
                CurrentHealth -= damage;

                OnTookDamage();

                if (CurrentHealth <= 0)
                {
                    IsAlive = false;
                }
                _damageTimer = 0;
            }
        }

        public void LevelUpCharacter()
        {
            CharacterLevel++;
            LevelUpAttack();
            LevelUpHealth();
            AttributePoint++;
        }

        public void RestoreHealth()
        {
            // Refills to Basehealth without raising GainedHealth.
            CurrentHealth = MaxHealth;
        }
        public void LevelUpAttack()
        {
            AttackStatLevel++;
            // Math.Round returns a double, so halving keeps the fraction until the int cast
            // truncates it. From the starting level 5, the first call makes level 6: 4*216/5 =
            // 172.8 rounds to 173, halved to 86.5, which adds 86.
            AtkChangeThisLevel = (int)(Math.Round((4 * Math.Pow(AttackStatLevel, 3) / 5)) / 2);
            BaseAttackPower += AtkChangeThisLevel;
        }

        public void LevelUpHealth()
        {
            HealthStatLevel++;
            // This uses the same curve as LevelUpAttack; at level 7, 274.4 rounds to 274, which
            // adds 137.
            HealthChangeThisLevel = (int)(Math.Round((4 * Math.Pow(HealthStatLevel, 3) / 5)) / 2);
            Basehealth += HealthChangeThisLevel;
        }

        public void SetBaseHealth(int newBaseHealth)
        {
            Basehealth = newBaseHealth;
        }

        public void SetBaseAttack(int newBaseAttack)
        {
            BaseAttackPower = newBaseAttack;
        }

        public void SetLevel(int level)
        {
            // This adds level-ups on top of the current level rather than setting it: from level
            // 1, SetLevel(3) ends at CharacterLevel 4, and then health is refilled to the new
            // maximum.
            for (int i = 0; i < level; i++)
            {
                LevelUpCharacter();
            }
            RestoreHealth();
        }

        /// <summary>
        /// hella hacky, but hella works
        /// </summary>
        /// <param name="amount">positive healing amount please.</param>
        public void AddHealth(int amount)
        {

            CurrentHealth += amount;

            OnGainedHealth();
            // Any healing raises GainedHealth. If it brings a dead character above 0, the
            // character also comes back to life and Resurrected is raised.
            if (CurrentHealth > 0 && !IsAlive)
            {
                IsAlive = true;

                OnResurrected();
            }
        }

        #endregion Methods
    }
}
