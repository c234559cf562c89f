/*
 * Each test starts in Gameplay1 and checks player movement, jumping, health, attacks and the
 * camera by playing keys and reading the player's transform, animator controller, sprite and
 * printed sounds.
 */
using Code.Gameplay.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlayerTests : Game
    {
        /// <summary>
        /// Loading here runs before every test, so each one begins with a fresh player at its start
        /// position.
        /// </summary>
        public PlayerTests() => Load("Gameplay1");

        private static Transform Player => Named("Player");

        [Fact]
        public void PlayerWalksSprintsJumpsOnlyFromTheGroundAndFacesItsWay()
        {
            var animator = Player.GetComponent<Animator>();
            // Walking moves 5 units in 1 s and turns the player to -180 degrees; adding shift
            // covers 9 more units in the next second.
            Play("press <Keyboard>/a", "wait 1");
            Assert.Equal(-5f, Player.position.x, 0.1f);
            Assert.Equal(-180f, Player.rotation.eulerAngles.y);
            Assert.Equal("penguin_walk_01", animator.runtimeAnimatorController.name);
            Play("press <Keyboard>/leftShift", "wait 1", "release <Keyboard>/leftShift", "release <Keyboard>/a");
            Assert.Equal(-14f, Player.position.x, 0.1f);

            Play("press <Keyboard>/space", "wait 0.3");
            Assert.True(Player.position.y > 2f);
            Assert.Equal("penguin_jump_01", animator.runtimeAnimatorController.name);
            // A second press 0.1 s after releasing, while still airborne, adds no jump: only one
            // jump sound prints and the player lands at y 0.5 showing idle.
            Play("release <Keyboard>/space", "wait 0.1", "press <Keyboard>/space", "release <Keyboard>/space", "wait 3");
            Assert.Equal(0.5f, Player.position.y, 0.01f);
            Assert.Single(Output.Split("[sound] JumpSFX")[1..]);
            Assert.Equal("penguin_idle_01", animator.runtimeAnimatorController.name);
        }

        [Fact]
        public void ReleasingTheJumpWhileRisingHalvesTheRise()
        {
            // Releasing after 0.1 s and sampling 60 frames keeps the peak between 3 and 3.5.
            Play("press <Keyboard>/space", "wait 0.1", "release <Keyboard>/space");
            var top = 0f;
            for (var i = 0; i < 60; i++)
            {
                Engine.Frame();
                top = System.Math.Max(top, Player.position.y);
            }
            Assert.InRange(top, 3f, 3.5f);
        }

        [Fact]
        public void HitsCostTwentyFiveBlinkAndGiveTwoSecondsOfInvincibilityAndAFatalHitKills()
        {
            var health = Player.GetComponent<PlayerHealth>();
            var sprite = Player.GetComponent<SpriteRenderer>();
            var died = false;
            health.OnDied += () => died = true;
            // Two hits in a row cost only 25, so the second lands during invincibility; the sprite
            // is off while blinking.
            health.TakeDamage();
            health.TakeDamage();
            Engine.Frame();
            Assert.Equal(75, health.CurrentHealth);
            Assert.Equal(0.75f, Named("HealthBar").GetComponent<Slider>().value);
            Assert.False(sprite.enabled);

            // After 2.1 s the sprite is shown fully opaque and the next hit costs 25 again; the
            // fatal hit sets health to 0 and raises OnDied.
            Play("wait 2.1");
            Assert.True(sprite.enabled);
            Assert.Equal(1f, sprite.color.a);
            health.TakeDamage();
            Assert.Equal(50, health.CurrentHealth);
            Play("wait 2.1");
            health.TakeDamage(true);
            Assert.Equal(0, health.CurrentHealth);
            Assert.True(died);
        }

        [Fact]
        public void AttackHitsEnemiesWithinTwoUnitsAtMostEveryHalfSecondAndTwoHitsKillTheBird()
        {
            var health = Player.GetComponent<PlayerHealth>();
            var bird = Named("BasicEnemy");
            // The first attack is made away from the bird; 0.5 s later, from 1.5 units away, two
            // attacks in a row hit once, leaving the bird tinted but alive.
            Play("wait 0.5");
            health.TryAttack();
            Play("wait 0.5");
            Player.position = bird.position - new Vector3(1.5f, 0f, 0f);
            health.TryAttack();
            health.TryAttack();
            Engine.Frame();
            Assert.True(bird);
            Assert.True(bird.GetComponent<SpriteRenderer>().color.g < 1f);

            // After another 0.5 s the second hit kills the bird and prints its death sound, and a
            // frame later BlockBorder is gone.
            Play("wait 0.5");
            Player.position = bird.position - new Vector3(1.5f, 0f, 0f);
            health.TryAttack();
            Engine.Frame();
            Assert.False(bird);
            Assert.Contains("[sound] BirdDeathSFX", Output);
            Engine.Frame();
            Assert.Null(Named("BlockBorder"));
        }

        [Fact]
        public void CameraEasesTowardThePlayerWithinItsBounds()
        {
            // With the player at x 8 the camera reaches only x 1 after one frame at z -10, and
            // with the player at x 30 it stops at x 10 after 2 s.
            var camera = Named("Main Camera");
            Player.position = new Vector3(8f, 0.5f, 0f);
            Engine.Frame();
            Assert.Equal(1f, camera.position.x, 0.01f);
            Assert.Equal(-10f, camera.position.z);
            Player.position = new Vector3(30f, 0.5f, 0f);
            Play("wait 2");
            Assert.Equal(10f, camera.position.x, 0.01f);
        }
    }
}
