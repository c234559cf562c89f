/*
 * Spawns the boss prefab the first time the player enters this trigger. Once the player is more
 * than 10 units to its right, it turns its collider solid so it acts as a wall.
 */
using Code.Gameplay.Player;
using UnityEngine;

namespace Code.Gameplay
{
    public class BossTrigger : MonoBehaviour
    {
        /// <summary>
        /// Set after the first spawn so later entries by the player create no further bosses.
        /// </summary>
        private bool _triggered;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Player") || _triggered) return;

            Instantiate(Resources.Load<GameObject>("Prefabs/Boss"));
            _triggered = true;
        }

        private void Update()
        {
            // The player must pass x + 10. For example, with the trigger at x = 50, the wall
            // closes once the player is beyond x = 60.
            if (_triggered && FindFirstObjectByType<PlayerMovement>().gameObject.transform.position.x > transform.position.x + 10)
                this.GetComponent<Collider2D>().isTrigger = false;
                
        }
    }
}
