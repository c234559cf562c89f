/*
 * Walks back and forth around its start point and hurts a tagged player that enters its trigger.
 * Each hit removes one point of health and plays a colour flash. At zero health it plays a death
 * clip at its position and destroys itself.
 */
using Code.Gameplay.Player;
using DG.Tweening;
using UnityEngine;

namespace Code.Gameplay.Enemies
{
    public class BasicEnemy : MonoBehaviour, IEnemy
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private float _speed = 2f;
        [SerializeField] private float _patrolDistance = 3f;
        [SerializeField] private int _health = 2;
        [SerializeField] private float _blinkDuration = 0.2f;
        [SerializeField] private Color _hitColor = Color.red;
        
        private Color _originalColor;
        private Vector3 _startPosition;
        private bool _facingRight = true;
        private AudioClip _deathClip;

        private void Start()
        {
            _deathClip = Resources.Load<AudioClip>("Audio/SFX/BirdDeathSFX");
            _startPosition = transform.position;
        }

        private void Update()
        {
            Patrol();
        }

        private void Patrol()
        {
            // The turn point lies _patrolDistance either side of the start x: with start 0 and
            // distance 3, it walks to 3, flips, then walks to -3.
            float targetX = _facingRight ? _startPosition.x + _patrolDistance : _startPosition.x - _patrolDistance;
            
            transform.position = Vector3.MoveTowards(transform.position, 
                new Vector3(targetX, transform.position.y, transform.position.z), 
                _speed * Time.deltaTime);

            // MoveTowards lands exactly on the target once it is within one step, so this check
            // then fires and reverses direction.
            if (Mathf.Approximately(transform.position.x, targetX))
            {
                Flip();
            }
        }

        private void Flip()
        {
            _facingRight = !_facingRight;
            // Negating the x scale mirrors the sprite and keeps its size.
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Player"))
            {
                return;
            }

            var health = other.GetComponent<PlayerHealth>();
            // Player colliders that carry no PlayerHealth are ignored.
            health?.TakeDamage(false);
        }

        public void TakeDamage()
        {
            _health--;

            BlinkHit();

            if (_health <= 0)
            {
                Die();
            }
        }

        private void BlinkHit()
        {
            var startColor = _spriteRenderer.color;
            // Keeps the sprite's current alpha, so the flash changes only the colour.
            var blinkColor = new Color(_hitColor.r, _hitColor.g, _hitColor.b, startColor.a);
            
            // Four equal steps, each a quarter of _blinkDuration (0.2 gives 0.05 s each); SetLink
            // kills the tween if the object is destroyed.
            DOTween.Sequence()
                .Append(_spriteRenderer.DOColor(blinkColor, _blinkDuration / 4f))
                .Append(_spriteRenderer.DOColor(startColor, _blinkDuration / 4f))
                .Append(_spriteRenderer.DOColor(blinkColor, _blinkDuration / 4f))
                .Append(_spriteRenderer.DOColor(startColor, _blinkDuration / 4f))
                .SetEase(Ease.Linear)
                .SetLink(gameObject);
        }

        private void Die()
        {
            // Plays at this spot rather than on this object's AudioSource, which goes with the object.
            AudioSource.PlayClipAtPoint(_deathClip, transform.position);
            Destroy(gameObject);
        }
    }
}
