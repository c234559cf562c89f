/*
 * Runs the second gameplay scene's UI, which ends in either a death panel or a win panel. Start
 * resolves the input service from the DIContainer, enables gameplay input, passes the service to
 * PlayerMovement, wires the exit and return buttons, subscribes to the player's death and then
 * hides both panels. HandleDeath and the public OnBossDefeated follow one pattern: play a clip,
 * disable gameplay input, pop in the panel, then fade its text in before pulsing it. Either button
 * kills its own panel's tweens, clears both buttons' listeners and loads the main menu.
 */
using Code.DI;
using Code.Gameplay.Player;
using Code.Input;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Code.UI
{
    public class GameplayControllerSecond : MonoBehaviour
    {
        [SerializeField]
        private Image deathScreen;

        [SerializeField]
        private Image winScreen;

        [SerializeField]
        private TMPro.TMP_Text deathText;

        [SerializeField]
        private TMPro.TMP_Text winText;

        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private Button returnButton;

        [SerializeField]
        private PlayerHealth playerHealth;

        [SerializeField]
        private AudioSource audioSource;
        [SerializeField] 
        private BoxCollider2D blockBorder;
        private IInputService _inputService;

        private void Start()
        {
            _inputService = FindFirstObjectByType<DIContainer>().Resolve<IInputService>();
            _inputService.EnableMap(ActionMapping.Gameplay);
            
            var playerMovement = FindFirstObjectByType<PlayerMovement>();
            playerMovement.Construct(_inputService);
            
            exitButton.onClick.AddListener(OnExitButtonPressed);
            returnButton.onClick.AddListener(OnReturnButtonPressed);
            playerHealth.OnDied += HandleDeath;
            
            deathScreen.gameObject.SetActive(false);
            // Both panels start hidden so that only the outcome that fires becomes visible.
            winScreen.gameObject.SetActive(false);
        }

        private void HandleDeath()
        {
            var deathSound = Resources.Load<AudioClip>("Audio/SFX/DeathSFX");
            audioSource.PlayOneShot(deathSound);
            _inputService.DisableMap(ActionMapping.Gameplay);
            deathScreen.gameObject.SetActive(true);
            deathScreen.rectTransform.localScale = Vector3.zero;
            deathScreen.rectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            var color = deathText.color;
            color.a = 0f;
            // Alpha is zeroed first so the 0.6 second fade always starts from invisible, whatever
            // colour the text was set to in the inspector.
            deathText.color = color;

            deathText.DOFade(1f, 0.6f).OnComplete(() =>
            {
                deathText.DOFade(0.8f, 0.5f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);
            });
            
        }
        
        /// <summary>
        /// Public and not subscribed in Start, so this method runs only when another object calls
        /// it; it assumes Start has already set _inputService.
        /// </summary>
        public void OnBossDefeated()
        {
            var winSound = Resources.Load<AudioClip>("Audio/SFX/WinSFX");
            audioSource.PlayOneShot(winSound);
            _inputService.DisableMap(ActionMapping.Gameplay);
            winScreen.gameObject.SetActive(true);
            winScreen.rectTransform.localScale = Vector3.zero;
            winScreen.rectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            var color = winText.color;
            color.a = 0f;
            winText.color = color;

            winText.DOFade(1f, 0.6f).OnComplete(() =>
            {
                // Once the first fade reaches full opacity, this tween loops forever (-1) between
                // alpha 1 and 0.8, giving a soft pulse until it is killed.
                winText.DOFade(0.8f, 0.5f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);
            });
        }

        private void OnExitButtonPressed()
        {
            DOTween.Kill(deathScreen.rectTransform); 
            DOTween.Kill(deathText);
            exitButton.onClick.RemoveAllListeners();
            // Both buttons are cleared because either one leaves the scene.
            returnButton.onClick.RemoveAllListeners();
            
            SceneManager.LoadScene("MainMenu");
        }
        
        private void OnReturnButtonPressed()
        {
            // Killing by target stops the win panel's scale tween and the endless text pulse
            // started in OnBossDefeated before the scene changes.
            DOTween.Kill(winScreen.rectTransform); 
            DOTween.Kill(winText);
            exitButton.onClick.RemoveAllListeners();
            returnButton.onClick.RemoveAllListeners();
            
            SceneManager.LoadScene("MainMenu");
        }
    }
}
