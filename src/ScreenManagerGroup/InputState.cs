/*
 * Each frame Update moves the current keyboard and pad states into the Last arrays and then reads
 * new ones, so every query after it compares two consecutive frames. The nullable overloads either
 * check the given player or try players One to Four in order and report the first that matched.
 * The menu helpers chain keyboard and pad checks with ||, so evaluation stops at the first true
 * check.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace BugGame.ScreenManagerGroup
{
    /// <summary>
    /// Keeps the current and previous keyboard and game pad states for four players. The
    /// keyboard is shared, so every player index gets the same keyboard state. A null player
    /// means any player, and the out parameter says which one pressed.
    /// </summary>
    public class InputState
    {
        #region Fields
        /// <summary>
        /// One slot per PlayerIndex value; every array is indexed by (int)player, with One to Four
        /// mapping to 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;

        public KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// Update sets an entry to true when that pad reports connected and does not clear it when
        /// the pad goes away.
        /// </summary>
        public bool[] GamePadWasConnected = new bool[MaxInputs];
        #endregion

        #region Update

        /// <summary>
        /// Reads the keyboard and the four game pads, keeping the previous states.
        /// </summary>
        public void Update()
        {
            KeyboardState keyboardState = Keyboard.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                // The current states must be copied to Last before the new read, or Last would
                // equal Current and no new press would ever be seen. On the first call Last holds
                // default states with nothing down, so a key already held then counts as new.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboardState;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }
        #endregion

        #region Keys and Buttons

        public bool IsKeyDown(Keys key, PlayerIndex player)
        {
            return CurrentKeyboardStates[(int)player].IsKeyDown(key);
        }

        public bool IsButtonDown(Buttons button, PlayerIndex player)
        {
            return CurrentGamePadStates[(int)player].IsButtonDown(button);
        }

        /// <summary>
        /// True when the key went down this frame for any player.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(key, null, out playerIndex);
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex player)
        {
            int i = (int)player;
            // True only on the frame of the change: Space down now and up last frame gives true,
            // while Space held over both frames gives false.
            return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                return IsNewKeyPress(key, playerIndex);
            }

            // After Update every slot holds the same keyboard state, so a keyboard press found
            // here is reported as PlayerIndex.One.
            for (playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                if (IsNewKeyPress(key, playerIndex))
                    return true;
            }

            // The out parameter must be assigned, so One is given when nobody pressed; callers
            // should go by the return value.
            playerIndex = PlayerIndex.One;
            return false;
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex player)
        {
            int i = (int)player;
            return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                return IsNewButtonPress(button, playerIndex);
            }

            // Pads are separate devices, so here the out value names the first pad, from One to
            // Four, that pressed the button.
            for (playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                if (IsNewButtonPress(button, playerIndex))
                    return true;
            }

            playerIndex = PlayerIndex.One;
            return false;
        }

        public float LeftThumbstickX(PlayerIndex player)
        {
            return CurrentGamePadStates[(int)player].ThumbSticks.Left.X;
        }
        #endregion

        #region Menu Actions

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex);
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // If Enter fails and A succeeds on pad two, evaluation stops there and playerIndex is
            // Two; when every check fails it is One, from the last call.
            return IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Escape is also the keyboard key in IsPauseGame, so one press satisfies both checks,
            // whichever screen reads it.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuPlus(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex);
        }

        public bool IsMenuMinus(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
        #endregion
    }
}
