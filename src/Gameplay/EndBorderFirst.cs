/*
 * Carries the player's current health into the shared container, then loads the next scene, where
 * PlayerHealth reads that value back on start.
 */
using Code.DI;
using Code.Gameplay.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Code.Gameplay
{
    public class EndBorderFirst : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Player")) return;

            // Written before LoadScene so the value is already stored when the next scene's
            // PlayerHealth.Start runs.
            FindFirstObjectByType<DIContainer>().Resolve<IHealthContainer>().Health =
                FindFirstObjectByType<PlayerHealth>().CurrentHealth;
            SceneManager.LoadScene("Gameplay2");
        }
    }
}
