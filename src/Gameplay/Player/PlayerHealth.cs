/*
 * Tracks the player's health, a timed invincibility after each hit, and a cooldown-limited melee
 * attack. It reports changes through events and drives a health bar slider. Health starts at the
 * maximum, except in the "Gameplay2" scene, where it comes from the shared IHealthContainer.
 * PlayerMovement calls TryAttack and listens to OnTookDamage. Update counts down invincibility and
 * refreshes the slider every frame.
 */
using System;
using Code.DI;
using Code.Gameplay.Enemies;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Code.Gameplay.Player
{
    public class PlayerHealth : MonoBehaviour
    {
        [SerializeField] private int _maxHealth = 100;
        [SerializeField] private int _damageFromEnemy = 25;
        [SerializeField] private float _invincibilityDuration = 2f;
        [SerializeField] private float _attackCooldown = 0.5f;
        [SerializeField] private float _attackRange = 2f;
        [SerializeField] private LayerMask _enemyLayer;
        [SerializeField] private Slider _healthBar;
        [SerializeField] private AudioSource audioSource;

        private bool _isInvincible;
        private float _invincibilityTimer;
        private float _lastAttackTime;

        private AudioClip _attackClip;
        private AudioClip _damageClip;

        public int CurrentHealth { get; private set; }
        /// <summary>
        /// The earliest time the next attack is allowed. For example, a last attack at 3.0 s with
        /// the 0.5 s cooldown gives 3.5 s. PlayerMovement checks this same value before it calls
        /// TryAttack.
        /// </summary>
        public float nextAttackTime => _lastAttackTime + _attackCooldown;

        public event Action<int> OnHealthChanged;
        public event Action OnDied;
        public event Action OnTookDamage;
        public event Action OnAttacked;

        public bool IsAlive => CurrentHealth > 0;
        /// <summary>
        /// False while invincible and after death, so TakeDamage is ignored in both states.
        /// </summary>
        public bool CanTakeDamage => !_isInvincible && IsAlive;

        private void Start()
        {
            _attackClip = Resources.Load<AudioClip>("Audio/SFX/AttackSFX");
            _damageClip = Resources.Load<AudioClip>("Audio/SFX/DamageSFX");

            // In "Gameplay2" the value stored by EndBorderFirst is used. Every other scene starts
            // at _maxHealth.
            CurrentHealth = SceneManager.GetActiveScene().name != "Gameplay2"
                ? _maxHealth
                : FindFirstObjectByType<DIContainer>().Resolve<IHealthContainer>().Health;

            OnHealthChanged?.Invoke(CurrentHealth);
        }

        private void Update()
        {
            UpdateInvincibility();
            // The float cast avoids integer division, which would give 0 for any health below the
            // maximum. For example, 75 / 100 gives 0.75.
            _healthBar.value = (float)CurrentHealth / _maxHealth;
        }

        public void TakeDamage(bool fatal = false)
        {
            if (!CanTakeDamage) return;

            if (fatal)
            {
                CurrentHealth = 0;
            }
            else
            {
                // With the defaults, 100 falls to 75, then 50, then 25, then 0, so the fourth
                // non-fatal hit kills. Health can drop below zero when it is not a multiple of the
                // damage.
                CurrentHealth -= _damageFromEnemy;
            }

            OnHealthChanged?.Invoke(CurrentHealth);
            OnTookDamage?.Invoke();
            audioSource.PlayOneShot(_damageClip);

            // Death is checked after the events fire, so listeners see the final, possibly
            // non-positive, value before OnDied.
            if (CurrentHealth <= 0)
            {
                Die();
            }
            else
            {
                // Survivors get _invincibilityDuration seconds, 2 by default, during which further
                // hits are ignored.
                StartInvincibility();
            }
        }

        public void TryAttack()
        {
            if (Time.time < nextAttackTime) return;

            _lastAttackTime = Time.time;
            OnAttacked?.Invoke();
            audioSource.PlayOneShot(_attackClip);

            // Every collider on _enemyLayer within _attackRange is checked. Each one with an
            // IEnemy component takes one hit, and colliders without it are skipped.
            var colliders = Physics2D.OverlapCircleAll(transform.position, _attackRange, _enemyLayer);
            foreach (var col in colliders)
            {
                if (col.TryGetComponent<IEnemy>(out var enemy))
                {
                    enemy.TakeDamage();
                }
            }
        }

        private void StartInvincibility()
        {
            _isInvincible = true;
            _invincibilityTimer = _invincibilityDuration;
        }

        private void UpdateInvincibility()
        {
            if (!_isInvincible) return;

            _invincibilityTimer -= Time.deltaTime;
            // The timer counts down in Update using frame time, so invincibility ends on the first
            // frame after the duration runs out.
            if (_invincibilityTimer <= 0f)
            {
                _isInvincible = false;
            }
        }

        private void Die()
        {
            // Set directly because disabling the component stops Update, which would otherwise
            // refresh the slider. This also keeps the bar at 0 when health went negative.
            _healthBar.value = 0;
            OnDied?.Invoke();
            enabled = false;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, _attackRange);
        }
    }
}
