#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace BugGame.Screens
{
    /// <summary>
    /// The first menu: play, credits or exit.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Entries sit one line apart from Y 175 in the 640x360 view; LoadContent centres them
        /// once the font is known.
        /// </summary>
        public MainMenuScreen()
            : base("BUG GAME")
        {
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game", new Vector2(320, 175));
            MenuEntry creditsMenuEntry = new MenuEntry("Credits", new Vector2(320, 195));
            MenuEntry exitMenuEntry = new MenuEntry("Exit", new Vector2(320, 215));

            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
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

        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen());
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Cancelling the main menu (Escape or the Exit entry) quits the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }
        #endregion
    }
}
