/*
 * Tests StatsComponent alone, on an empty game object whose health starts at 10000, with no game
 * running. Time passes only through explicit Update calls, in seconds.
 */
using Xunit;
using Zxenlib;

namespace LudumDare33.Tests
{
    public class StatsComponentTests
    {
        private static StatsComponent Stats()
        {
            return new StatsComponent(GameObject.Create(), 10000, 1000, true);
        }

        [Fact]
        public void DamageLandsOnlyOutsideTheInvulnerabilityWindow()
        {
            StatsComponent stats = Stats();
            // A new component ignores damage at once. After 0.5 s one hit lands and a second at
            // the same moment does not, and the next hit lands only after a further 0.49 + 0.01 s.
            stats.TakeDamage(100);
            Assert.Equal(10000, stats.CurrentHealth);

            stats.Update(0.5f);
            stats.TakeDamage(100);
            stats.TakeDamage(100);
            Assert.Equal(9900, stats.CurrentHealth);

            stats.Update(0.49f);
            stats.TakeDamage(100);
            Assert.Equal(9900, stats.CurrentHealth);
            stats.Update(0.01f);
            stats.TakeDamage(100);
            Assert.Equal(9800, stats.CurrentHealth);
        }

        [Fact]
        public void HealthAtZeroKillsAndTheDeadTakeNoDamage()
        {
            StatsComponent stats = Stats();
            stats.InvulnerabilityTime = 0f;
            // With no invulnerability, 9999 damage leaves 1 health and the component alive. The
            // next 1 kills it, and later damage keeps health at 0.
            stats.TakeDamage(9999);
            Assert.True(stats.IsAlive);
            stats.TakeDamage(1);
            Assert.False(stats.IsAlive);
            stats.TakeDamage(1);
            Assert.Equal(0, stats.CurrentHealth);
        }

        [Fact]
        public void LevelUpsGrowByTheCubeOfTheStatLevel()
        {
            StatsComponent stats = Stats();
            stats.LevelUpCharacter();
            // The first level-up adds 86 to both base attack and base health and gives one
            // attribute point. The second adds 137 to each.
            Assert.Equal((2, 1086, 10086, 1), (stats.CharacterLevel, stats.BaseAttackPower, stats.Basehealth, stats.AttributePoint));
            stats.LevelUpCharacter();
            Assert.Equal((137, 137), (stats.AtkChangeThisLevel, stats.HealthChangeThisLevel));
        }

        [Fact]
        public void SetLevelAddsLevelsAndRestoresHealth()
        {
            StatsComponent stats = Stats();
            stats.InvulnerabilityTime = 0f;
            stats.TakeDamage(5000);
            // SetLevel(3) adds three levels to level 1, summing the gains 86, 137 and 205. It also
            // refills the 5000 health lost.
            stats.SetLevel(3);
            Assert.Equal(4, stats.CharacterLevel);
            Assert.Equal(10000 + 86 + 137 + 205, stats.Basehealth);
            Assert.Equal(stats.Basehealth, stats.CurrentHealth);
        }
    }
}
