/*
 * Each test drives the game from a gameplay scene by setting the player's transform directly,
 * advancing time with Engine.Frame or "wait" commands, then checking positions, health, the active
 * scene and the "[sound]" lines captured in Output. SpawnBoss walks the player into Gameplay2's
 * boss trigger and returns the boss, and Lowest samples the boss's x frame by frame for the sweep
 * checks.
 */
using System.Linq;
using Code.Gameplay;
using Code.Gameplay.Enemies;
using Code.Gameplay.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LevelTests : Game
    {
        /// <summary>
        /// Both are looked up by name on every access, so after the level exit loads Gameplay2 they
        /// read the new scene's player.
        /// </summary>
        private static Transform Player => Named("Player");
        private static PlayerHealth Health => Player.GetComponent<PlayerHealth>();

        [Fact]
        public void BirdPatrolsThreeUnitsEitherSideAndHurtsOnTouch()
        {
            Load("Gameplay1");
            var bird = Named("BasicEnemy");
            // The checks at 1.46, 2.96 and 4.46 s put the bird at x 11, 8 and 5: 3 units per 1.5
            // s, or 2 units a second.
            Play("wait 1.46");
            Assert.Equal(11f, bird.position.x, 0.05f);
            Play("wait 1.5");
            Assert.Equal(8f, bird.position.x, 0.05f);
            Play("wait 1.5");
            Assert.Equal(5f, bird.position.x, 0.05f);

            // Putting the player on the bird and running one frame is enough for contact to cost
            // 25 of 100 health and print the damage sound.
            Player.position = bird.position;
            Engine.Frame();
            Assert.Equal(75, Health.CurrentHealth);
            Assert.Contains("[sound] DamageSFX", Output);
        }

        [Fact]
        public void VoidKillsThePlayerWhateverItsHealthAndCannotBeHurt()
        {
            Load("Gameplay1");
            // Hitting the void first shows a hit does not remove it, since it is still found by
            // name at the end.
            Find<VoidEnemy>().TakeDamage();
            // Dropping the player to (22, -1.5) empties its full health in one frame.
            Player.position = new Vector3(22f, -1.5f, 0f);
            Engine.Frame();
            Assert.Equal(0, Health.CurrentHealth);
            Assert.NotNull(Named("Void"));
        }

        [Fact]
        public void DeathShowsTheScreenStopsTheInputAndExitReturnsToTheMenu()
        {
            Load("Gameplay1");
            Assert.Null(Named("DeathScreen"));
            // Holding d before death makes the later check meaningful: with movement held, an
            // unchanged x over 0.2 s shows input has stopped.
            Play("press <Keyboard>/d");
            Health.TakeDamage(true);
            Play("wait 1");
            Assert.Contains("[sound] DeathSFX", Output);
            var x = Player.position.x;
            Play("wait 0.2");
            Assert.Equal(x, Player.position.x);
            // About 1.2 s after the fatal hit the death screen is at full scale and the text at
            // least 0.8 opaque.
            Assert.Equal(1f, Named("DeathScreen").localScale.x, 0.01f);
            Assert.InRange(Named("DeathText").GetComponent<TMP_Text>().color.a, 0.8f, 1f);

            Play("click ExitButton", "wait 0.02");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void LevelExitCarriesTheHealthIntoTheBossLevel()
        {
            Load("Gameplay1");
            // One hit leaves 75; placing the player at x 40 changes the scene within 0.06 s, and
            // the new scene keeps 75 health with the bar at 0.75.
            Health.TakeDamage();
            Player.position = new Vector3(40f, 0.5f, 0f);
            Play("wait 0.06");
            Assert.Equal("Gameplay2", Scene);
            Assert.Equal(75, Health.CurrentHealth);
            Assert.Equal(0.75f, Named("HealthBar").GetComponent<Slider>().value);
        }

        /// <summary>
        /// The player goes to x 5, back to 0, then to 5 again, one frame each; the boss test
        /// expects exactly one boss afterwards, so re-entering the trigger does not spawn another.
        /// </summary>
        private static Boss SpawnBoss()
        {
            Load("Gameplay2");
            Player.position = new Vector3(5f, 0.5f, 0f);
            Engine.Frame();
            Player.position = new Vector3(0f, 0.5f, 0f);
            Engine.Frame();
            Player.position = new Vector3(5f, 0.5f, 0f);
            Engine.Frame();
            return Find<Boss>();
        }

        [Fact]
        public void BossTriggerSpawnsOneBossThenTurnsSolidBehindThePlayer()
        {
            SpawnBoss();
            Assert.Single(FindAll<Boss>());
            Assert.Equal(new Vector3(20f, 1.5f, 0f).ToString(), Named("Boss").position.ToString());
            // While the player stands at x 15 the trigger still lets it through; after walking
            // left from 15.2 for 3 s the collider is solid and the player has stopped at x 6.
            var trigger = Find<BossTrigger>().GetComponent<Collider2D>();
            Player.position = new Vector3(15f, 0.5f, 0f);
            Engine.Frame();
            Assert.True(trigger.isTrigger);
            Player.position = new Vector3(15.2f, 0.5f, 0f);
            Play("press <Keyboard>/a", "wait 3");
            Assert.False(trigger.isTrigger);
            Assert.Equal(6f, Player.position.x, 0.01f);
        }

        [Fact]
        public void BossFacesThePlayerDivesAtItAndFliesBackToItsPerch()
        {
            var boss = SpawnBoss().transform;
            Engine.Frame();
            // A negative x scale shows the boss turned toward the player at x 5.
            Assert.True(boss.localScale.x < 0f);
            // At 4.1 s the boss is still at x 20 but above its perch; within the next 3.5 s it
            // dives between x 6 and 19, costs the player one 25-point hit and prints one feather
            // sound, then by 1.5 s later sits again at (20, 1.5).
            Play("wait 4.1");
            Assert.Equal(20f, boss.position.x);
            Assert.True(boss.position.y > 1.5f);
            Play("wait 3.5");
            Assert.Equal(75, Health.CurrentHealth);
            Assert.InRange(boss.position.x, 6f, 19f);
            // Dropping the text before the first match with [1..] leaves one piece per occurrence,
            // so Single means the sound printed exactly once.
            Assert.Single(Output.Split("[sound] FeatherSFX")[1..]);
            Play("wait 1.5");
            Assert.Equal(new Vector3(20f, 1.5f, 0f).ToString(), boss.position.ToString());
        }

        [Fact]
        public void BossKilledDuringItsDiveStopsWhereItIs()
        {
            var boss = SpawnBoss();
            Play("wait 4.1");
            // Eight hits mid-dive kill the boss; its position is captured and must be unchanged
            // 1.9 s later.
            foreach (var _ in Enumerable.Range(0, 8)) boss.TakeDamage();
            var at = boss.transform.position.ToString();
            Play("wait 1.9");
            Assert.Equal(at, boss.transform.position.ToString());
        }

        [Fact]
        public void BossSweepsAtThePlayersHeightOnlyAtHalfHealthAndStopsWhenItDies()
        {
            var boss = SpawnBoss();
            // After three hits the boss never goes below x 4 in 3 s; the fourth hit, half of
            // eight, starts sweeps that pass x -10 within 6 s at y -0.5.
            boss.TakeDamage();
            boss.TakeDamage();
            boss.TakeDamage();
            Assert.True(Lowest(boss, 3f) > 4f);
            boss.TakeDamage();
            Assert.True(Lowest(boss, 6f) < -10f);
            Assert.Equal(-0.5f, boss.transform.position.y, 0.01f);

            // Four more hits make eight, and the sweep then stops in place.
            foreach (var _ in Enumerable.Range(0, 4)) boss.TakeDamage();
            var at = boss.transform.position.ToString();
            Play("wait 1");
            Assert.Equal(at, boss.transform.position.ToString());
        }

        [Fact]
        public void EnragedBossThrowsFeathersTwiceAsOften()
        {
            var boss = SpawnBoss();
            // Engine.Set writes 0 to the boss's _sweepPasses field by name before the fourth hit;
            // the test then counts the feather sound twice in 3.5 s.
            Engine.Set(boss, "_sweepPasses", 0);
            foreach (var _ in Enumerable.Range(0, 4)) boss.TakeDamage();
            Play("wait 3.5");
            // Splitting on the sound gives one more piece than there are matches, hence Length -
            // 1.
            Assert.Equal(2, Output.Split("[sound] FeatherSFX").Length - 1);
        }

        /// <summary>
        /// Runs seconds / Time.deltaTime frames and returns the smallest x seen; for example with a
        /// 0.02 s step, 3 s is 150 frames.
        /// </summary>
        private static float Lowest(Boss boss, float seconds)
        {
            var lowest = float.MaxValue;
            for (var i = 0; i < seconds / Time.deltaTime; i++)
            {
                Engine.Frame();
                lowest = System.Math.Min(lowest, boss.transform.position.x);
            }
            return lowest;
        }

        [Fact]
        public void FeathersFlyAtSixUnitsASecondHurtANearPlayerAndVanishAfterThreeSeconds()
        {
            // Frames run until the first feather exists, then one more before the volley of three
            // is read.
            SpawnBoss();
            while (FindAll<FeatherProjectile>().Length == 0) Engine.Frame();
            Engine.Frame();
            var feathers = FindAll<FeatherProjectile>();
            Assert.Equal(3, feathers.Length);
            // Index 1 is treated as the straight feather: after 1 s it is 6 units further left and
            // still at y 1.5.
            var straight = feathers[1].transform;
            var x = straight.position.x;
            Play("wait 1");
            Assert.Equal(x - 6f, straight.position.x, 0.01f);
            Assert.Equal(1.5f, straight.position.y, 0.01f);

            // A player 0.8 units behind the feather loses 25 health in one frame and the feather
            // is gone.
            Player.position = straight.position - new Vector3(0.8f, 0f, 0f);
            Engine.Frame();
            Assert.Equal(75, Health.CurrentHealth);
            Assert.False(straight);
            // The other two still exist after about 2.9 s and are gone by 3 s.
            Play("wait 1.9");
            Assert.Equal(2, FindAll<FeatherProjectile>().Length);
            Play("wait 0.1");
            Assert.Empty(FindAll<FeatherProjectile>());
        }

        [Fact]
        public void EightHitsFadeTheBossOutThenTheVictoryScreenShowsAndReturnGoesToTheMenu()
        {
            var boss = SpawnBoss();
            // Seven hits leave the boss enabled and the eighth disables it; a ninth hit must not
            // print a second death sound.
            foreach (var _ in Enumerable.Range(0, 7)) boss.TakeDamage();
            Assert.True(boss.enabled);
            boss.TakeDamage();
            Assert.False(boss.enabled);
            boss.TakeDamage();
            Play("wait 1.9");
            // The boss object stays for about 1.9 s and is gone by about 2 s, when the win screen
            // appears and the held d key no longer moves the player from x 5.
            Assert.True(boss);
            Assert.Null(Named("WinScreen"));
            Play("wait 0.12");
            Assert.False(boss);
            Assert.Single(Output.Split("[sound] BossDeathSFX")[1..]);
            Assert.Single(Output.Split("[sound] WinSFX")[1..]);
            Assert.NotNull(Named("WinScreen"));
            Play("press <Keyboard>/d", "wait 0.3");
            Assert.Equal(5f, Player.position.x);

            Play("click ReturnButton", "wait 0.02");
            Assert.Equal("MainMenu", Scene);
        }
    }
}
