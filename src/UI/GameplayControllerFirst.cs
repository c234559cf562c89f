/*
 * Runs the first gameplay scene's UI. On start it resolves the input service from the scene's
 * DIContainer, enables gameplay input, hands the service to the player movement, and wires up the
 * exit button and the player's death event. When the player dies, input is switched off and a
 * death panel pops in with a message that fades in and then pulses. The exit button stops those
 * tweens and loads the main menu. Each frame the controller also turns off a blocking border once
 * no BasicEnemy is left.
 */
using Code.DI;
using Code.Gameplay.Enemies;
using Code.Gameplay.Player;
using Code.Input;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Code.UI
{
    public class GameplayControllerFirst : MonoBehaviour
    {
        [SerializeField]
        private Image deathScreen;

        [SerializeField]
        private TMPro.TMP_Text deathText;

        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private PlayerHealth playerHealth;

        [SerializeField]
        private AudioSource audioSource;
        [SerializeField] 
        private BoxCollider2D blockBorder;
        private IInputService _inputService;

        private void Start()
        {
            // The service must be resolved here because PlayerMovement.Construct below receives it
            // and HandleDeath later disables a map on it.
            _inputService = FindFirstObjectByType<DIContainer>().Resolve<IInputService>();
            _inputService.EnableMap(ActionMapping.Gameplay);
            
            var playerMovement = FindFirstObjectByType<PlayerMovement>();
            playerMovement.Construct(_inputService);
            
            exitButton.onClick.AddListener(OnExitButtonPressed);
            playerHealth.OnDied += HandleDeath;
            
            deathScreen.gameObject.SetActive(false);
        }

        private void HandleDeath()
        {
            var deathSound = Resources.Load<AudioClip>("Audio/SFX/DeathSFX");
            audioSource.PlayOneShot(deathSound);
            _inputService.DisableMap(ActionMapping.Gameplay);
            deathScreen.gameObject.SetActive(true);
            deathScreen.rectTransform.localScale = Vector3.zero;
            // Scaling from zero to 1 over 0.3 seconds with OutBack briefly overshoots past full
            // size before it settles.
            deathScreen.rectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            var color = deathText.color;
            color.a = 0f;
            deathText.color = color;

            deathText.DOFade(1f, 0.6f).OnComplete(() =>
            {
                deathText.DOFade(0.8f, 0.5f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);
            });
            
        }

        private void OnExitButtonPressed()
        {
            DOTween.Kill(deathScreen.rectTransform);
            DOTween.Kill(deathText);
            exitButton.onClick.RemoveAllListeners();
            
            SceneManager.LoadScene("MainMenu");
        }

        private void Update()
        {
            // FindAnyObjectByType returns null once every BasicEnemy is gone, so the border stays
            // active while at least one enemy exists.
            if(!FindAnyObjectByType<BasicEnemy>())
            {
                blockBorder.gameObject.SetActive(false);
            }
        }
    }
}
