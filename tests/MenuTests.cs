/*
 * Each test starts from the menu scene that the Game constructor opens, checking the container the
 * bootstrapper leaves behind, menu animation and buttons, and how keys reach the input service
 * through enabled and disabled action maps.
 */
using System;
using Code.DI;
using Code.Gameplay;
using Code.Input;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : Game
    {
        [Fact]
        public void BootstrapperRegistersServicesInAContainerThatSurvivesSceneLoads()
        {
            // The first registration wins: registering a second health container only prints
            // "already registered", resolving an unregistered type throws, and after loading
            // Gameplay1 the same container object is found.
            var container = Find<DIContainer>();
            Assert.IsType<InputService>(container.Resolve<IInputService>());
            var health = container.Resolve<IHealthContainer>();
            Assert.Equal(100, health.Health);

            container.Register<IHealthContainer>(new HealthContainer());
            Assert.Same(health, container.Resolve<IHealthContainer>());
            Assert.Contains("already registered", Output);
            Assert.Throws<Exception>(() => container.Resolve<string>());

            Load("Gameplay1");
            Assert.Same(container, Find<DIContainer>());
        }

        [Fact]
        public void MenuFadesInAnimatesTheLogoFollowsThePointerAndStartsTheGame()
        {
            // Pointing at (1920, 540) and waiting 1 s leaves the fader clear, the music at full
            // volume, the parallax root at x -15 and the logo scaled between 1.08 and 1.2 with no
            // tilt.
            Play("point 1920 540", "wait 1");
            Assert.Equal(0f, Named("Fader").GetComponent<Image>().color.a, 0.01f);
            Assert.Equal(1f, Named("Music").GetComponent<AudioSource>().volume, 0.01f);
            Assert.Equal(-15f, Named("ParallaxRoot").localPosition.x, 0.1f);
            var logo = Named("Logotype");
            Assert.InRange(logo.localScale.x, 1.08f, 1.2f);
            Assert.Equal(0f, logo.rotation.eulerAngles.z, 0.01f);

            // The scene still reads MainMenu 0.5 s after the click and Gameplay1 after 0.9 s, so
            // the load waits for the fade.
            Play("click StartGameButton", "wait 0.5");
            Assert.Equal("MainMenu", Scene);
            Play("wait 0.4");
            Assert.Equal("Gameplay1", Scene);
        }

        [Fact]
        public void ExitFadesOutThenQuits()
        {
            // Quit is requested only between 0.5 and 0.9 s after the click.
            Play("click ExitButton", "wait 0.5");
            Assert.False(Engine.QuitRequested);
            Play("wait 0.4");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void KeysReachTheInputServiceOnlyThroughEnabledMaps()
        {
            var input = Find<DIContainer>().Resolve<IInputService>();
            // With no map enabled, holding d leaves MoveInput at 0.
            Play("press <Keyboard>/d");
            Assert.Equal(0f, input.MoveInput);
            Play("release <Keyboard>/d");

            input.EnableMap(ActionMapping.Gameplay);
            Play("press <Keyboard>/a", "press <Keyboard>/space", "press <Keyboard>/leftShift", "press <Mouse>/leftButton");
            Assert.Equal(-1f, input.MoveInput);
            Assert.True(input.JumpPressed && input.SprintHeld && input.AttackPressed);
            Play("release <Keyboard>/space");
            Assert.False(input.JumpPressed);
            // Disabling the map clears MoveInput and SprintHeld even though a and shift are still
            // held.
            input.DisableMap(ActionMapping.Gameplay);
            Assert.Equal(0f, input.MoveInput);
            Assert.False(input.SprintHeld);

            var calls = 0;
            Action<InputAction.CallbackContext> count = _ => calls++;
            input.EnableMap(ActionMapping.Gameplay);
            // A callback bound to action 1 of the Gameplay map runs once for a space press and
            // release, and not for the press after unbinding.
            input.DebugBindAction((int)ActionMapping.Gameplay, 1, count);
            Play("press <Keyboard>/space", "release <Keyboard>/space");
            input.DebugUnbindAction((int)ActionMapping.Gameplay, 1, count);
            Play("press <Keyboard>/space");
            Assert.Equal(1, calls);
        }
    }
}
