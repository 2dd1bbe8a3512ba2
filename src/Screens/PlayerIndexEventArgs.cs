/*
 * Carries the index of the player whose input raised a menu event; MenuEntry creates a new one
 * each time it raises an event, and the value is fixed because the property has no setter.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace BugGame.Screens
{
    /// <summary>
    /// Event data saying which player raised the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        #region Fields
        PlayerIndex playerIndex;
        #endregion

        #region Properties
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
        #endregion

        #region Initialization
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }
        #endregion
    }
}
