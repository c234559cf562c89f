/*
 * Reads movement, jump, sprint and attack from IInputService and turns them into Rigidbody2D
 * velocity, animator swaps and sounds. Construct must run before the first Update, because it sets
 * the input service, loads the animator controllers and audio clips, and subscribes to
 * PlayerHealth.OnTookDamage. Update samples the ground check and input. It starts jumps and
 * attacks, and picks the facing and animation. FixedUpdate sets horizontal velocity and times the
 * held jump. Attacks are passed on to PlayerHealth.TryAttack, and taking damage starts a
 * two-second blink.
 */
using System;
using Code.Input;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Gameplay.Player
{
    public class PlayerMovement : MonoBehaviour
    {
        [SerializeField] private float _moveSpeed = 5f;
        [SerializeField] private float _sprintSpeedMultiplier = 1.8f;
        [SerializeField] private float _jumpForce = 12f;
        [SerializeField] private float _groundCheckRadius = 0.2f;
        [SerializeField] private float _jumpDuration = 0.5f;
        [SerializeField] private float _sprintPitchMultiplier = 1.2f;

        [SerializeField] private Rigidbody2D _rb;
        [SerializeField] private Transform _groundCheck;
        [SerializeField] private LayerMask _groundLayer;
        [SerializeField] private Animator _animator;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private PlayerHealth _playerHealth;
        [SerializeField] private AudioSource walkAudioSource;
        [SerializeField] private AudioSource jumpAudioSource;

        private IInputService _input;
        /// <summary>
        /// Refreshed each Update from an overlap circle at _groundCheck. Jumping, the jump
        /// animation and walk sounds all depend on it.
        /// </summary>
        public bool isGrounded { get; private set; }
        private bool _isJumping;
        private float _jumpTimer;
        private bool _isAttacking;
        private float _attackEndTime;

        private RuntimeAnimatorController _idleAnimator;
        private RuntimeAnimatorController _walkAnimator;
        private RuntimeAnimatorController _jumpAnimator;
        private RuntimeAnimatorController _attackAnimator;

        private AudioClip _jumpClip;
        private AudioClip _walkClip;

        public void Construct(IInputService input)
        {
            _input = input;
            // Cleared first so no controller is active until UpdateAnimations assigns one of the
            // loaded ones.
            _animator.runtimeAnimatorController = null;
            _idleAnimator = Resources.Load<RuntimeAnimatorController>("Animations/penguin_idle_01");
            _walkAnimator = Resources.Load<RuntimeAnimatorController>("Animations/penguin_walk_01");
            _jumpAnimator = Resources.Load<RuntimeAnimatorController>("Animations/penguin_jump_01");
            _attackAnimator = Resources.Load<RuntimeAnimatorController>("Animations/penguin_atack_01");

            _jumpClip = Resources.Load<AudioClip>("Audio/SFX/JumpSFX");
            _walkClip = Resources.Load<AudioClip>("Audio/SFX/WalkSFX");

            // Paired with the unsubscribe in OnDestroy so the health component does not keep
            // calling into a destroyed object.
            _playerHealth.OnTookDamage += StartBlinking;
        }

        private void OnDestroy()
        {
            _playerHealth.OnTookDamage -= StartBlinking;
        }

        private void Update()
        {
            CheckGround();
            HandleInput();
        }

        private void FixedUpdate()
        {
            Move();
            HandleJump();
        }

        private void HandleInput()
        {
            // A jump starts only while grounded, and it sets the upward velocity directly to
            // _jumpForce, whatever the current vertical speed.
            if (_input.JumpPressed)
            {
                if (isGrounded)
                {
                    _isJumping = true;
                    jumpAudioSource.PlayOneShot(_jumpClip);
                    _jumpTimer = 0f;
                    _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, _jumpForce);
                }
            }
            else if (_isJumping)
            {
                _isJumping = false;
                if (_rb.linearVelocity.y > 0)
                {
                    _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, _rb.linearVelocity.y * 0.5f);
                }
            }

            // Uses the same nextAttackTime gate as PlayerHealth.TryAttack, so the attack animation
            // only starts when the attack will actually happen.
            if (_input.AttackPressed && !_isAttacking && Time.time >= _playerHealth.nextAttackTime)
            {
                _isAttacking = true;
                // The attack animation holds for 0.3 s, independent of the attack cooldown in
                // PlayerHealth.
                _attackEndTime = Time.time + 0.3f;
                _playerHealth?.TryAttack();
            }

            UpdateFacingDirection();
            UpdateAnimations();
        }

        private void UpdateFacingDirection()
        {
            // A 180° turn about Y mirrors the sprite to face left. Zero input keeps the last
            // facing.
            transform.rotation = _input.MoveInput switch
            {
                > 0 => Quaternion.identity,
                < 0 => Quaternion.Euler(0, -180, 0),
                _ => transform.rotation
            };
        }

        private void UpdateAnimations()
        {
            // Priority is attack first, then airborne, then walking, then idle. The attack flag is
            // cleared here once _attackEndTime passes, so the other states resume on the next
            // frame.
            if (_isAttacking)
            {
                // Each controller is compared before it is assigned, so the current animation is
                // not reset every frame.
                if (_animator.runtimeAnimatorController != _attackAnimator)
                    _animator.runtimeAnimatorController = _attackAnimator;
                
                if (Time.time >= _attackEndTime)
                    _isAttacking = false;
                
                return;
            }

            bool isMoving = Mathf.Abs(_input.MoveInput) > 0.1f;

            if (!isGrounded)
            {
                if (_animator.runtimeAnimatorController != _jumpAnimator)
                    _animator.runtimeAnimatorController = _jumpAnimator;
            }
            else if (isMoving)
            {
                if (_animator.runtimeAnimatorController != _walkAnimator)
                    _animator.runtimeAnimatorController = _walkAnimator;
            }
            else
            {
                if (_animator.runtimeAnimatorController != _idleAnimator)
                    _animator.runtimeAnimatorController = _idleAnimator;
            }
        }

        private void CheckGround()
        {
            isGrounded = Physics2D.OverlapCircle(_groundCheck.position, _groundCheckRadius, _groundLayer);
        }

        private void Move()
        {
            float input = _input.MoveInput;
            bool isMoving = Mathf.Abs(input) > 0.1f;

            // Sprinting multiplies speed. With the defaults, 5 × 1.8 = 9 units per second at full
            // input.
            float currentSpeed = _input.SprintHeld ? _moveSpeed * _sprintSpeedMultiplier : _moveSpeed;

            float moveX = input * currentSpeed;
            // Only x is replaced, and vertical velocity from jumps and gravity is kept.
            _rb.linearVelocity = new Vector2(moveX, _rb.linearVelocity.y);

            if (isMoving && isGrounded)
            {
                if (_walkClip && walkAudioSource)
                {
                    // The walk loop plays at 1.2× pitch while sprinting and 1× otherwise.
                    walkAudioSource.pitch = _input.SprintHeld ? _sprintPitchMultiplier : 1f;

                    // The clip field doubles as an "already playing" flag. The else branch clears
                    // it, so the next grounded movement calls Play again.
                    if (walkAudioSource.clip != _walkClip)
                    {
                        walkAudioSource.clip = _walkClip;
                        walkAudioSource.Play();
                    }
                }
            }
            else
            {
                walkAudioSource.Stop();
                walkAudioSource.pitch = 1f;
                walkAudioSource.clip = null;
            }
        }

        private void HandleJump()
        {
            // Runs only while the jump is both active and held, in fixed steps. With a 0.02 s
            // step, the default 0.5 s duration is 25 steps. It also ends the jump as soon as
            // upward velocity stops.
            if (!_isJumping || !_input.JumpPressed) return;
            _jumpTimer += Time.fixedDeltaTime;
            if (_jumpTimer >= _jumpDuration || _rb.linearVelocity.y <= 0)
            {
                _isJumping = false;
            }
        }

        private async void StartBlinking()
        {
            // Twenty toggles at 0.1 s take about 2 s, the same as PlayerHealth's default
            // invincibility. An even count returns visibility to where it started.
            int blinkCount = 20;
            _spriteRenderer.color = new Color(1f, 1f, 1f, 0.5f);

            for (int i = 0; i < blinkCount; i++)
            {
                _spriteRenderer.enabled = !_spriteRenderer.enabled;
                await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
            }

            // Forced back to visible and full opacity in case the sprite was hidden when the loop
            // started.
            _spriteRenderer.enabled = true;
            _spriteRenderer.color = Color.white;
        }

        private void OnDrawGizmosSelected()
        {
            if (_groundCheck == null) return;
            Gizmos.color = isGrounded ? Color.green : Color.red;
            Gizmos.DrawWireSphere(_groundCheck.position, _groundCheckRadius);
        }
    }
}
