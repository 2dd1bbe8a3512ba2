#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace BugGame.Screens
{
    /// <summary>
    /// Menu over the gameplay screen: resume, or quit to the main menu. It is no popup, so the
    /// gameplay screen beneath is told it is covered and dims itself while staying drawn.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Initialization
        public PauseMenuScreen()
            : base("Paused")
        {
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game", new Vector2(320, 175));
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game", new Vector2(320, 195));

            // Resume closes this menu, as Escape does.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Centre each entry on X 320, the middle of the 640-wide view.
            foreach (MenuEntry menuEntry in MenuEntries)
                menuEntry.Position = new Vector2(320 - menuEntry.GetWidth(this) / 2, menuEntry.Position.Y);
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Leaves the game and goes back to the main menu over its background.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }
        #endregion
    }
}
