/*
 * An enemy that cannot be damaged; when a tagged player enters its trigger, it calls the player's
 * TakeDamage with true, where the other enemies pass false.
 */
using Code.Gameplay.Player;
using UnityEngine;

namespace Code.Gameplay.Enemies
{
    public class VoidEnemy : MonoBehaviour, IEnemy
    {
        public void TakeDamage()
        {
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                var health = other.GetComponent<PlayerHealth>();
                health?.TakeDamage(true);
            }
        }
    }
}
