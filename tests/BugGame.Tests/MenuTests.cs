/*
 * Drives the menu screens by calling HandleInput directly with key states from GameFixture.Keys,
 * then runs screen-manager frames through the fixture and checks which screens remain. Each test
 * begins with fixture.Reset and the screens it needs, because every class in the "Game" collection
 * shares one fixture and game. A screen change can take many frames, so tests wait with RunUntil
 * and a frame cap rather than checking at once. AssertMainMenuOnly is the common end check for
 * paths that should lead back to the main menu.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BugGame.Common;
using BugGame.ScreenManagerGroup;
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    /// <summary>
    /// The screen framework and menus: the menus driven through HandleInput and the screen
    /// manager's frames.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Shared with the other "Game" collection classes, so any state a test changes on its game
        /// carries over unless undone.
        /// </summary>
        readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Returns the last screen the manager lists, which these tests take as the one on top.
        /// </summary>
        GameScreen Top()
        {
            return fixture.ScreenManager.GetScreens().Last();
        }

        void AssertMainMenuOnly()
        {
            // Checks exact order and count, so a leftover loading, credits or gameplay screen
            // makes this fail.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                fixture.ScreenManager.GetScreens().Select(s => s.GetType()).ToArray());
        }

        [Fact]
        public void MainMenuMovesAndWrapsBothWays()
        {
            MainMenuScreen menu = new MainMenuScreen();
            fixture.Reset(new BackgroundScreen(), menu);

            // Starting on entry 0, Up wraps to entry 2 and Down from 2 wraps back to 0, so the
            // menu has three entries; the second Down shows plain movement.
            menu.HandleInput(GameFixture.Keys(Keys.Up));
            Assert.Equal(2, menu.selectedEntry);
            menu.HandleInput(GameFixture.Keys(Keys.Down));
            Assert.Equal(0, menu.selectedEntry);
            menu.HandleInput(GameFixture.Keys(Keys.Down));
            Assert.Equal(1, menu.selectedEntry);
        }

        [Fact]
        public void PlayGameReachesGameplayThroughLoadingScreen()
        {
            MainMenuScreen menu = new MainMenuScreen();
            fixture.Reset(new BackgroundScreen(), menu);

            // Enter on entry 0 adds the loading screen at once; gameplay may take up to 300 frames
            // to appear.
            menu.HandleInput(GameFixture.Keys(Keys.Enter));
            Assert.True(fixture.Has<LoadingScreen>());

            Assert.True(fixture.RunUntil(() => fixture.Has<GameplayScreen>(), 300));
            // Single shows the loading path removed the background and menu as well as itself.
            Assert.Single(fixture.ScreenManager.GetScreens());
        }

        [Fact]
        public void CreditsOpensAndOkReturnsToMainMenu()
        {
            MainMenuScreen menu = new MainMenuScreen();
            fixture.Reset(new BackgroundScreen(), menu);

            // Down moves to entry 1, which opens credits.
            menu.HandleInput(GameFixture.Keys(Keys.Down));
            menu.HandleInput(GameFixture.Keys(Keys.Enter));
            CreditsScreen credits = fixture.Get<CreditsScreen>();
            Assert.NotNull(credits);
            // Forty frames let the credits transition in, so the back buffer holds the drawn page
            // before it is read.
            fixture.Run(40);
            // The selected OK entry shows yellow on the white page.
            Color[] pixels = new Color[Global.ScreenWidth * Global.ScreenHeight];
            fixture.Game.GraphicsDevice.GetBackBufferData(pixels);
            Assert.Contains(pixels, p => p.R > 200 && p.G > 200 && p.B < 100);

            // After the credits go, 40 more frames let the main menu transition back to Active.
            credits.HandleInput(GameFixture.Keys(Keys.Enter));
            Assert.True(fixture.RunUntil(() => !fixture.Has<CreditsScreen>(), 300));
            fixture.Run(40);
            AssertMainMenuOnly();
            Assert.Equal(ScreenState.Active, menu.ScreenState);
        }

        [Fact]
        public void EscapeOnMainMenuQuits()
        {
            MainMenuScreen menu = new MainMenuScreen();
            fixture.Reset(new BackgroundScreen(), menu);
            // Finds Game's private exit flag by name, else by any private bool whose name contains
            // "shouldexit"; First throws if neither exists.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance)
                ?? typeof(Game).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .First(f => f.FieldType == typeof(bool) && f.Name.ToLowerInvariant().Contains("shouldexit"));
            // This flag is optional: FirstOrDefault may give null, and every use goes through ?.
            // so a missing field is skipped.
            FieldInfo suppressDraw = typeof(Game).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(f => f.FieldType == typeof(bool) && f.Name.ToLowerInvariant().Contains("suppressdraw"));
            // Saved so the finally block can put the draw flag back as it was.
            object suppressDrawBefore = suppressDraw?.GetValue(fixture.Game);
            Assert.False((bool)shouldExit.GetValue(fixture.Game));

            try
            {
                menu.HandleInput(GameFixture.Keys(Keys.Escape));
                Assert.True((bool)shouldExit.GetValue(fixture.Game));
            }
            finally
            {
                // The game is shared: undo the exit request so later tests keep running.
                shouldExit.SetValue(fixture.Game, false);
                suppressDraw?.SetValue(fixture.Game, suppressDrawBefore);
            }
        }

        [Fact]
        public void EscapeInPlayPausesOverDimmedGameAndResumeReturnsToPlay()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            // Two frames run before the first input.
            fixture.Run(2);

            gameplay.HandleInput(GameFixture.Keys(Keys.Escape));
            PauseMenuScreen pause = fixture.Get<PauseMenuScreen>();
            Assert.NotNull(pause);
            // Forty frames let the pause menu come in, during which gameplay raises its private
            // pauseAlpha above 0, read by reflection.
            fixture.Run(40);
            Assert.True(GameFixture.Field<float>(gameplay, "pauseAlpha") > 0);

            // Enter on the first pause entry closes the menu; gameplay must then be the last
            // screen again.
            pause.HandleInput(GameFixture.Keys(Keys.Enter));
            Assert.True(fixture.RunUntil(() => !fixture.Has<PauseMenuScreen>(), 300));
            Assert.Same(gameplay, Top());
        }

        [Fact]
        public void QuitGameFromPauseReachesMainMenu()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            fixture.Run(2);

            gameplay.HandleInput(GameFixture.Keys(Keys.Escape));
            PauseMenuScreen pause = fixture.Get<PauseMenuScreen>();
            // Down then Enter picks the second pause entry.
            pause.HandleInput(GameFixture.Keys(Keys.Down));
            pause.HandleInput(GameFixture.Keys(Keys.Enter));

            Assert.True(fixture.RunUntil(() => fixture.Has<MainMenuScreen>(), 300));
            AssertMainMenuOnly();
        }

        [Fact]
        public void GameOverOkReachesMainMenu()
        {
            // Forty frames pass before Enter, letting the screen come in first.
            GameOverScreen gameOver = new GameOverScreen(new Camera(Global.CameraScale));
            fixture.Reset(gameOver);
            fixture.Run(40);

            gameOver.HandleInput(GameFixture.Keys(Keys.Enter));

            Assert.True(fixture.RunUntil(() => fixture.Has<MainMenuScreen>(), 300));
            AssertMainMenuOnly();
        }
    }
}
