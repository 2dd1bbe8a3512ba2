/*
 * Checks that once the splash screen ends, the shared game fixture holds exactly a background
 * screen and the main menu.
 */
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SplashGivesWayToBackgroundAndMainMenu()
        {
            // Assert.Equal compares the sequences in order, so the background must come before the
            // main menu.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, fixture.ScreensAfterSplash);
        }
    }
}
