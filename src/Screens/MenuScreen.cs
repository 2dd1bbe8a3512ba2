using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.ScreenManagerGroup;
using BugGame.Common;

namespace BugGame.Screens
{
    /// <summary>
    /// Base for menus: keeps an ordered list of entries and a selected index, wraps navigation at
    /// both ends, and slides entries in and out during transitions.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }
        /// <summary>
        /// Public and unchecked. It must stay within 0..menuEntries.Count-1 whenever select, plus
        /// or minus is pressed, or the indexer throws.
        /// </summary>
        public int selectedEntry = 0;
        string menuTitle;

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // Half a second each way drives TransitionPosition, which both the entry layout and
            // the title offset depend on.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                // The sound plays even when the list has one entry and the selection does not
                // move.
                ScreenManager.audioManager.PlaySound("menu_select");
                selectedEntry--;

                // Moving up from the first entry wraps to the last. With an empty list this sets
                // -1, and the next select would throw.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                ScreenManager.audioManager.PlaySound("menu_select");
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }
            PlayerIndex playerIndex;
            // Only one action per frame: select beats cancel, which beats plus, which beats minus,
            // because of the else-if chain.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
            else if (input.IsMenuPlus(ControllingPlayer, out playerIndex))
            {
                OnPlus(selectedEntry, playerIndex);
            }
            else if (input.IsMenuMinus(ControllingPlayer, out playerIndex))
            {
                OnMinus(selectedEntry, playerIndex);
            }
        }

        protected virtual void OnPlus(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnPlus(playerIndex);
        }
        protected virtual void OnMinus(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnMinus(playerIndex);
        }
        /// <summary>
        /// Handler for when a menu entry is selected.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }


        /// <summary>
        /// Allows the screen the chance to position the menu entries. By default
        /// all menu entries are lined up in a vertical list, centered on the screen.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // start at Y = 175; each X value is generated per entry
            Vector2 position = new Vector2(0f, 175f);


            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // each entry is to be centered horizontally
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth(this) / 2;

                // Entries enter from the left, at most 256 px at TransitionPosition 1. On
                // transition off or when idle they shift right by up to 512 px, and since
                // TransitionPosition is 0 when active, this adds nothing then.
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                // set the entry's position
                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);
            }
        }


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Inactive screens show no selection, so a covered menu does not highlight or
                // animate its current entry.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Matrix globalTransformation = Matrix.Identity
                * Matrix.CreateTranslation(0f, 0f, 0f)
                * Matrix.CreateRotationZ(0f)
                * Matrix.CreateTranslation(0f, 0f, 0f)
                * Matrix.CreateScale(new Vector3(Global.CameraScale.X, Global.CameraScale.Y, 1));
            // This empty Begin/End pair draws nothing. The real batch is the transformed one that
            // follows.
            spriteBatch.Begin();

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied,
                SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, globalTransformation);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Draw the menu title centered on the screen
            Vector2 titlePosition = new Vector2(Global.ScreenWidth / Global.CameraScale.X / 2, 80);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2f;
            Color titleColor = (new Color(192, 192, 192)) * TransitionAlpha;
            float titleScale = 1.25f;
            // Squaring TransitionPosition means halfway through a transition the title is raised
            // only 25 px, not 50.
            titlePosition.Y -= transitionOffset * 100;
            spriteBatch.DrawString(font, menuTitle, titlePosition,
                titleColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
