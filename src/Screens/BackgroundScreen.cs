#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.ScreenManagerGroup;
#endregion

namespace BugGame.Screens
{
    /// <summary>
    /// The sky-blue backdrop under the menus. It stays drawn while menus cover it.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        #region Fields
        Color backgroundColor = new Color(86, 177, 222);
        #endregion

        #region Initialization
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Passes false for coveredByOtherScreen so the menus on top do not hide it.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Clears the back buffer, fading from black as the screen transitions.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Color color = Color.Lerp(Color.Black, backgroundColor, TransitionAlpha);
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, color, 0, 0);
        }
        #endregion
    }
}
