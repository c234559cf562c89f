/*
 * Runs the main menu. It resolves the input service and enables the menu map, then animates the
 * logo and background and fades in picture and music from black. Each frame it shifts a parallax
 * root opposite to the pointer. The start and exit buttons block further clicks and fade to black
 * over 0.8 s, then load "Gameplay1" or quit. On destroy it disables both input maps and removes
 * the button listeners.
 */
using Code.DI;
using Code.Input;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Code.UI
{
    public class MainMenuController : MonoBehaviour
    {
        [SerializeField] private TMP_Text logotype;
        [SerializeField] private Button startGameButton;
        [SerializeField] private Button exitButton;

        [SerializeField] private Transform parallaxRoot;
        [SerializeField] private float parallaxStrength = 15f;
        [SerializeField] private float parallaxSmoothTime = 0.1f;

        [SerializeField] private Image fader;
        [SerializeField] private Image backgroundImage;

        private Vector3 _targetParallaxOffset;
        private Vector3 _currentParallaxOffset;
        private IInputService _inputService;
        private AudioSource _audioSource;

        private void Start()
        {
            var diContainer = FindFirstObjectByType<DIContainer>();
            _inputService = diContainer.Resolve<IInputService>();
            _inputService.EnableMap(ActionMapping.MainMenu);

            // Takes the first AudioSource found in the scene as the music source. The fade methods
            // assume one exists.
            _audioSource = FindFirstObjectByType<AudioSource>();

            SetupButtons();
            AnimateLogo();
            AnimateBackground();
            FadeIn();
        }

        private void SetupButtons()
        {
            startGameButton.onClick.AddListener(OnStartGameClicked);
            exitButton.onClick.AddListener(OnExitButtonClicked);
        }

        private void AnimateLogo()
        {
            var rect = logotype.rectTransform;
            var originalColor = logotype.color;

            // The intro starts invisible and tilted: scale 0, −20° rotation and alpha 0. Over 0.6
            // s it grows to 1.2× with an overshooting ease while straightening and regaining its
            // color.
            rect.localScale = Vector3.zero;
            rect.rotation = Quaternion.Euler(0, 0, -20f);
            logotype.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);

            Sequence seq = DOTween.Sequence();
            seq.Append(rect.DOScale(Vector3.one * 1.2f, 0.6f).SetEase(Ease.OutBack))
               .Join(rect.DORotate(Vector3.zero, 0.6f, RotateMode.Fast).SetEase(Ease.OutSine))
               .Join(logotype.DOColor(originalColor, 0.6f));

            // After the intro, endless yoyo tweens pulse the scale between 1.2 and 1.08 over 5 s
            // and the alpha between full and 0.6 over 3 s.
            seq.OnComplete(() =>
            {
                rect.DOScale(new Vector3(1.08f, 1.08f, 1f), 5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                logotype.DOColor(new Color(originalColor.r, originalColor.g, originalColor.b, 0.6f), 3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            });
        }

        private void AnimateBackground()
        {
            if (backgroundImage == null) return;
            // A slow 25 s zoom to 1.2× and back, repeating forever.
            backgroundImage.rectTransform.DOScale(1.2f, 25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }

        private void FadeIn()
        {
            _audioSource.volume = 0f;
            _audioSource.DOFade(1f, 1f).SetEase(Ease.Linear);

            fader.color = new Color(0f, 0f, 0f, 1f);
            fader.DOFade(0f, 1f).SetEase(Ease.Linear);
            // Cleared at once, not after the fade, so the buttons can be clicked while the screen
            // is still fading in.
            fader.raycastTarget = false;
        }

        private void Update()
        {
            HandleParallax();
        }

        private void HandleParallax()
        {
            if (!parallaxRoot) return;

            Vector2 mousePos = _inputService.MainMenuParalax;
            Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);

            // Avoids dividing by zero when the screen size is not yet known.
            if (screenCenter.x == 0 || screenCenter.y == 0) return;

            // Maps the pointer to roughly −1 to 1 from the center. For example, on 1920×1080 with
            // the pointer at (1440, 540), the center is (960, 540), giving (0.5, 0).
            var analogValue = (mousePos - screenCenter) / screenCenter;

            // Moves the root opposite to the pointer. With strength 15, that example gives a
            // target of (−7.5, 0, 0).
            _targetParallaxOffset = new Vector3(-analogValue.x * parallaxStrength, -analogValue.y * parallaxStrength, 0);

            // Each frame moves this fraction of the remaining distance. At 60 fps with 0.1 s
            // smoothing, the fraction is about 0.16. Vector3.Lerp clamps any factor above 1.
            _currentParallaxOffset = Vector3.Lerp(_currentParallaxOffset, _targetParallaxOffset, Time.deltaTime / parallaxSmoothTime);

            parallaxRoot.localPosition = _currentParallaxOffset;
        }

        private void OnStartGameClicked()
        {
            FadeOutAndLoad("Gameplay1");
        }

        private void OnExitButtonClicked()
        {
            FadeOutAndQuit();
        }

        private void FadeOutAndLoad(string sceneName)
        {
            // Re-enables raycasts so the opaque fader absorbs clicks and a second button press
            // cannot start another transition.
            fader.raycastTarget = true;
            _audioSource.DOFade(0f, 0.8f).SetEase(Ease.Linear);
            // The scene loads only after the fader is fully black, 0.8 s later, while the music
            // fades out over the same time.
            fader.DOFade(1f, 0.8f).OnComplete(() =>
            {
                SceneManager.LoadScene(sceneName);
            });
        }

        private void FadeOutAndQuit()
        {
            fader.raycastTarget = true;
            _audioSource.DOFade(0f, 0.8f).SetEase(Ease.Linear);
            fader.DOFade(1f, 0.8f).OnComplete(() =>
            {
                Application.Quit();
            });
        }

        private void OnDestroy()
        {
            // Both maps are disabled here, so gameplay input stays off until some later code
            // enables it again.
            _inputService?.DisableMap(ActionMapping.MainMenu);
            _inputService?.DisableMap(ActionMapping.Gameplay);

            startGameButton?.onClick.RemoveListener(OnStartGameClicked);
            exitButton?.onClick.RemoveListener(OnExitButtonClicked);
        }
    }
}
