#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.ScreenManagerGroup;
#endregion

namespace BugGame.Screens
{
    /// <summary>
    /// One line of text in a MenuScreen. It raises Selected, Plus and Minus, and draws itself
    /// inside the sprite batch the menu has already begun.
    /// </summary>
    class MenuEntry
    {
        #region Fields
        string text;
        Vector2 position;

        /// <summary>
        /// Goes from 0 to 1 while the entry is selected and back to 0 when it is not.
        /// </summary>
        float selectionFade;
        #endregion

        #region Properties
        /// <summary>
        /// Top-left of the text in the 640x360 view; MenuScreen.Draw scales it by the camera
        /// scale.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        #endregion

        #region Events
        public event EventHandler<PlayerIndexEventArgs> Selected;
        public event EventHandler<PlayerIndexEventArgs> Plus;
        public event EventHandler<PlayerIndexEventArgs> Minus;

        /// <summary>
        /// Plays the confirm sound and raises Selected.
        /// </summary>
        public void OnSelectEntry(PlayerIndex playerIndex)
        {
            ScreenManager.audioManager.PlaySound("menu_confirm");

            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public void OnPlus(PlayerIndex playerIndex)
        {
            if (Plus != null)
                Plus(this, new PlayerIndexEventArgs(playerIndex));
        }

        public void OnMinus(PlayerIndex playerIndex)
        {
            if (Minus != null)
                Minus(this, new PlayerIndexEventArgs(playerIndex));
        }
        #endregion

        #region Initialization
        public MenuEntry(string text, Vector2 position)
        {
            this.text = text;
            this.position = position;
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Fades the selection in or out over a quarter of a second.
        /// </summary>
        public void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the text at Position: yellow and pulsing when selected, white otherwise. The
        /// menu's sprite batch must already be begun.
        /// </summary>
        public void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.Yellow : Color.White;
            color *= screen.TransitionAlpha;

            float pulsate = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            SpriteFont font = screen.ScreenManager.Font;
            screen.ScreenManager.SpriteBatch.DrawString(font, text, position, color, 0,
                Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public int GetWidth(MenuScreen screen)
        {
            return (int)screen.ScreenManager.Font.MeasureString(text).X;
        }

        public int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }
        #endregion
    }
}
