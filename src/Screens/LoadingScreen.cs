#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.ScreenManagerGroup;
using BugGame.Common;
#endregion

namespace BugGame.Screens
{
    /// <summary>
    /// Sits between two sets of screens: Load tells every current screen to exit, and once they
    /// are all gone this screen removes itself and adds the screens to load.
    /// </summary>
    public class LoadingScreen : GameScreen
    {
        #region Fields
        bool loadingIsSlow;
        GameScreen[] screensToLoad;
        #endregion

        #region Initialization

        /// <summary>
        /// Private: screens are loaded through the static Load method.
        /// </summary>
        private LoadingScreen(bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
        }

        /// <summary>
        /// Exits every current screen and adds a loading screen that will add screensToLoad, with
        /// the given controlling player, once the others are gone. A slow load shows "Loading...".
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, screensToLoad), controllingPlayer);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Once this is the only screen left, swaps itself for the screens to load.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                }

                // Loading may have taken a while; the game loop should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (!loadingIsSlow)
                return;

            const string message = "Loading...";
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // The view is the screen size divided by the camera scale; the text sits centred.
            Vector2 viewSize = new Vector2(Global.ScreenWidth / Global.CameraScale.X,
                                           Global.ScreenHeight / Global.CameraScale.Y);
            Vector2 textPosition = (viewSize - font.MeasureString(message)) / 2;
            Matrix scale = Matrix.CreateScale(Global.CameraScale.X, Global.CameraScale.Y, 1);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                DepthStencilState.Default, RasterizerState.CullNone, null, scale);
            spriteBatch.DrawString(font, message, textPosition, Color.White * TransitionAlpha);
            spriteBatch.End();
        }
        #endregion
    }
}
