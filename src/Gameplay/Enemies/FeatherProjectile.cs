/*
 * Flies in the straight line that Launch sets, at a fixed speed. Each frame a small overlap circle
 * on the chosen layers looks for a tagged player to hurt, and the feather is destroyed on a hit or
 * once its lifetime runs out.
 */
using Code.Gameplay.Player;
using UnityEngine;

namespace Code.Gameplay.Enemies
{
    public class FeatherProjectile : MonoBehaviour
    {
        [SerializeField] private float _speed = 6f;
        [SerializeField] private float _lifetime = 3f;
        [SerializeField] private LayerMask _playerLayer;

        private Vector2 _direction;
        private float _timer;

        public void Launch(float angle)
        {
            var radians = angle * Mathf.Deg2Rad;
            // The angle is in degrees counter-clockwise from +x: 20 gives about (0.94, 0.34), and
            // 180 gives (-1, 0).
            _direction = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
            
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        private void Update()
        {
            // Until Launch is called, the direction is zero, so the feather stays where it
            // spawned.
            transform.Translate(_direction * (_speed * Time.deltaTime), Space.World);
            
            var hit = Physics2D.OverlapCircle(transform.position, 0.4f, _playerLayer);
            if (hit && hit.CompareTag("Player"))
            {
                var health = hit.GetComponent<PlayerHealth>();
                health?.TakeDamage(false);
                Destroy(gameObject);
            }
            
            _timer += Time.deltaTime;
            if (_timer > _lifetime) Destroy(gameObject);
        }
    }
}
