/*
 * Drives a boss as a small state machine from Update. While perching, it faces the player and
 * picks one attack in priority order: a random sweep when enraged, a dive when off cooldown and in
 * range, or else a feather volley. Dive and sweep run as fire-and-forget async loops that move the
 * boss over many frames. They hold the state away from Perching so Update starts nothing else,
 * then fly back to the spawn point. Each hit removes a fixed amount of health; a kill disables the
 * component, fades the sprite, notifies the gameplay controller and destroys the boss.
 */
using System;
using Code.Gameplay.Player;
using Code.UI;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace Code.Gameplay.Enemies
{
    public class Boss : MonoBehaviour, IEnemy
    {
        [SerializeField] private int _maxHealth = 200;
        [SerializeField] private int _damagePerHit = 25;
        [SerializeField] private float _enrageThreshold = 0.5f;
        [SerializeField] private Transform _player;
        [SerializeField] private GameObject _featherPrefab;
        [SerializeField] private float _flyUpHeight = 10f;
        [SerializeField] private float _flyUpSpeed = 8f;
        [SerializeField] private float _diveSpeed = 18f;
        [SerializeField] private float _diveCooldown = 4f;
        [SerializeField] private float _featherCooldown = 3f;
        [SerializeField] private float _enragedFeatherCooldown = 1.5f;
        [SerializeField] private float _sweepSpeed = 12f;
        [SerializeField] private float _sweepYOffset = -1f;
    
        [SerializeField] private int _sweepPasses = 3;
        [SerializeField] private float _sweepRange = 20f;
    
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private AudioClip _diveSFX;
        [SerializeField] private AudioClip _featherSFX;
        [SerializeField] private AudioClip _sweepSFX;
        [SerializeField] private AudioClip _hitSFX;
        [SerializeField] private AudioClip _deathSFX;
        [SerializeField] private AudioSource _audioSource;

        /// <summary>
        /// Health is cast to float before dividing: with 200 max and a 0.5 threshold, enrage begins
        /// at 100 health, after four 25-point hits.
        /// </summary>
        private bool isEnraged => (float)_currentHealth / _maxHealth <= _enrageThreshold;

        private int _currentHealth;
        /// <summary>
        /// Starts as Perching, the enum's first value.
        /// </summary>
        private State _currentState;
        private float _lastDiveTime;
        private float _lastFeatherTime;
        private bool _isSweeping;
        private Vector3 _spawnPosition;
    
        private enum State { Perching, Diving, Returning, Sweeping }

        private void Start()
        {
            _currentHealth = _maxHealth;
            _spawnPosition = transform.position;
            
            if (!_player)
            {
                _player = GameObject.FindWithTag("Player").transform;
            }
        }

        private void Update()
        {
            if (!_player) return;

            // Facing tracks the player only while perching or returning; a dive keeps its facing,
            // and a sweep sets its own.
            switch (_currentState)
            {
                case State.Perching:
                case State.Returning:
                    LookAtPlayer();
                    break;
            }

            // Only a perching boss starts attacks; every other state belongs to an async attack
            // that is still running.
            if (_currentState != State.Perching)
            {
                return;
            }

            // A value below 0.03 gives about a 3% chance each frame, so how soon a sweep comes
            // depends on frame rate; a chosen sweep skips the dive and feather checks for that
            // frame.
            if (isEnraged && !_isSweeping && UnityEngine.Random.value < 0.03f)
            {
                SweepAttack().Forget();
                return;
            }

            // A dive wins over feathers; when enraged, the feather cooldown drops from 3 s to 1.5
            // s with the default values.
            if (Time.time - _lastDiveTime > _diveCooldown && CanDive())
            {
                DiveAttack().Forget();
            }
            else if (Time.time - _lastFeatherTime > (isEnraged ? _enragedFeatherCooldown : _featherCooldown))
            {
                FeatherAttack();
            }
        }

        private void LookAtPlayer()
        {
            if (!_player) return;

            var xDiff = _player.position.x - transform.position.x;
            // Only the sign of the x scale changes; a player at exactly the same x counts as being
            // to the right.
            transform.localScale = new Vector3(
                xDiff >= 0 ? Mathf.Abs(transform.localScale.x) : -Mathf.Abs(transform.localScale.x),
                transform.localScale.y,
                transform.localScale.z);
        }

        private bool CanDive()
        {
            // A dive needs the player more than 3 units away but less than 8 units apart
            // vertically.
            return _player && Vector2.Distance(transform.position, _player.position) > 3f && Mathf.Abs(transform.position.y - _player.position.y) < 8f;
        }

        private async UniTaskVoid DiveAttack()
        {
            // Leaving Perching first stops Update from picking another attack until this one ends.
            _currentState = State.Diving;

            if (_diveSFX && _audioSource)
            {
                _audioSource.PlayOneShot(_diveSFX);
            }

            var startPos = transform.position;
            var flyUpPos = new Vector3(startPos.x, startPos.y + _flyUpHeight, startPos.z);
        
            // The boss climbs at _flyUpSpeed: 10 units at 8 per second takes about 1.25 s.
            while (enabled && Vector3.Distance(transform.position, flyUpPos) > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, flyUpPos, _flyUpSpeed * Time.deltaTime);
                await UniTask.Yield();
            }

            // Hovers for 1.2 s at the top before diving.
            await UniTask.Delay(TimeSpan.FromSeconds(1.2f));

            if (_player)
            {
                // The player's x is read once, after the hover, and the dive returns to the height
                // where the dive began, so a player who moves later is missed.
                var diveTarget = new Vector3(_player.position.x, startPos.y, startPos.z);

                while (enabled && Vector3.Distance(transform.position, diveTarget) > 0.1f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, diveTarget, _diveSpeed * Time.deltaTime);
                    await UniTask.Yield();
                }

                // Damage is checked once, on arrival within 1.8 units, not during the descent.
                if (Vector2.Distance(transform.position, _player.position) < 1.8f)
                {
                    var health = _player.GetComponent<PlayerHealth>();
                    health?.TakeDamage(false);
                }
            }

            _currentState = State.Returning;
            // Flies back to spawn over the next frames before perching again.
            await ReturnToPosition(_spawnPosition);
            // The cooldown counts from the end of the return, not from the start of the dive.
            _lastDiveTime = Time.time;
            _currentState = State.Perching;
        }
        
        private void FeatherAttack()
        {
            // The cooldown restarts even when the volley is skipped, so a missing prefab or player
            // does not trigger a retry every frame.
            _lastFeatherTime = Time.time;

            if (!_featherPrefab || !_player)
            {
                return;
            }

            if (_featherSFX && _audioSource)
            {
                _audioSource.PlayOneShot(_featherSFX);
            }

            // Three feathers fan out 20 degrees apart around the facing direction, where 0 degrees
            // is right and 180 is left.
            var facingRight = transform.localScale.x > 0;
            float[] angles = facingRight
                ? new[] { 20f, 0f, -20f }
                : new[] { 160f, 180f, 200f };

            foreach (var angle in angles)
            {
                var feather = Instantiate(_featherPrefab, transform.position, Quaternion.identity);
                // A spawned feather without a FeatherProjectile is never launched.
                var projectile = feather.GetComponent<FeatherProjectile>();

                if (projectile)
                {
                    projectile.Launch(angle);
                }
            }
        }
        
        private async UniTaskVoid SweepAttack()
        {
            if (!_player)
            {
                return;
            }

            _isSweeping = true;
            _currentState = State.Sweeping;

            if (_sweepSFX && _audioSource)
            {
                _audioSource.PlayOneShot(_sweepSFX);
            }

            // The bounds are fixed when the sweep starts: with the player at x 5 and a range of
            // 20, the boss runs between -15 and 25, at the player's height plus the offset.
            var sweepY = _player.position.y + _sweepYOffset;
            Vector3 leftBound = new Vector3(_player.position.x - _sweepRange, sweepY, transform.position.z);
            Vector3 rightBound = new Vector3(_player.position.x + _sweepRange, sweepY, transform.position.z);

            // Each pass goes right, then left; the first leg also brings y down or up to the sweep
            // height, because MoveTowards moves on every axis.
            for (var i = 0; i < _sweepPasses; i++)
            {
                // The x tests end each leg on arrival, since MoveTowards lands exactly on the
                // bound.
                while (enabled && transform.position.x < rightBound.x)
                {
                    transform.position = Vector3.MoveTowards(transform.position, rightBound, _sweepSpeed * Time.deltaTime);
                    LookAtDirection(true);
                    CheckPlayerCollision();
                    await UniTask.Yield();
                }

                while (enabled && transform.position.x > leftBound.x)
                {
                    transform.position = Vector3.MoveTowards(transform.position, leftBound, _sweepSpeed * Time.deltaTime);
                    LookAtDirection(false);
                    CheckPlayerCollision();
                    await UniTask.Yield();
                }
            }

            _isSweeping = false;
            _currentState = State.Returning;
            await ReturnToPosition(_spawnPosition);
            _currentState = State.Perching;
        }

        private void LookAtDirection(bool right)
        {
            transform.localScale = new Vector3(
                right ? Mathf.Abs(transform.localScale.x) : -Mathf.Abs(transform.localScale.x),
                transform.localScale.y,
                transform.localScale.z);
        }

        private async UniTask ReturnToPosition(Vector3 target)
        {
            // The boss returns at a fixed 10 units per second and stops within 0.1 units of the
            // target, not exactly on it.
            while (enabled && Vector3.Distance(transform.position, target) > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, 10f * Time.deltaTime);
                await UniTask.Yield();
            }
        }

        private void CheckPlayerCollision()
        {
            // This runs on every sweep frame, so a player within range is hit again on each of
            // those frames.
            if (_player && Vector2.Distance(transform.position, _player.position) < 1.8f)
            {
                var health = _player.GetComponent<PlayerHealth>();
                health?.TakeDamage(false);
            }
        }

        public void TakeDamage()
        {
            // Hits during the death fade are ignored, so Die runs once.
            if (_currentHealth <= 0) return;

            // With the defaults of 25 damage against 200 health, the eighth hit kills.
            _currentHealth -= _damagePerHit;

            if (_hitSFX && _audioSource)
            {
                _audioSource.PlayOneShot(_hitSFX);
            }

            BlinkHit();

            if (_currentHealth <= 0)
            {
                Die();
            }
        }

        private void BlinkHit()
        {
            if (!_spriteRenderer)
            {
                return;
            }

            var originalColor = _spriteRenderer.color;
            // A fixed light-red flash that keeps the current alpha, in four 0.1 s steps.
            var blinkColor = new Color(1f, 0.3f, 0.3f, originalColor.a);

            DOTween.Sequence()
                .Append(_spriteRenderer.DOColor(blinkColor, 0.1f))
                .Append(_spriteRenderer.DOColor(originalColor, 0.1f))
                .Append(_spriteRenderer.DOColor(blinkColor, 0.1f))
                .Append(_spriteRenderer.DOColor(originalColor, 0.1f))
                .SetLink(gameObject);
        }

        private void Die()
        {
            if (_deathSFX && _audioSource)
            {
                _audioSource.PlayOneShot(_deathSFX);
            }

            // Disabling stops Update and ends a running attack, so nothing attacks during the death
            // fade.
            enabled = false;
            
            if (_spriteRenderer)
            {
                // After a 2 s fade, the controller is told and the boss destroyed; SetLink kills
                // the fade, and so skips OnComplete, if the object goes first.
                _spriteRenderer.DOFade(0f, 2f)
                    .OnComplete(() =>
                    {
                        FindFirstObjectByType<GameplayControllerSecond>()?.OnBossDefeated();
                        Destroy(gameObject);
                    })
                    .SetLink(gameObject);
            }
            else
            {
                // With no renderer there is nothing to fade, so the controller is notified and the
                // object destroyed at once.
                FindFirstObjectByType<GameplayControllerSecond>()?.OnBossDefeated();
                Destroy(gameObject);
            }
        }
    }
}
