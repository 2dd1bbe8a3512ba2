#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace BugGame.ScreenManagerGroup
{
    /// <summary>
    /// Where a screen is in its life: coming on, shown, going off, or hidden under another screen.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// One layer of the screen stack kept by the ScreenManager. It updates its own transition and
    /// removes itself from the manager once it has finished exiting.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields
        ScreenState screenState = ScreenState.TransitionOn;
        float transitionPosition = 1;
        bool otherScreenHasFocus;
        #endregion

        #region Properties

        /// <summary>
        /// The manager this screen belongs to; set by ScreenManager.AddScreen. The property is
        /// named after its type so that ScreenManager.audioManager still reaches the static field.
        /// </summary>
        public ScreenManager ScreenManager { get; set; }

        /// <summary>
        /// The player whose input this screen reads; null means any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; set; }

        /// <summary>
        /// A popup does not cover the screens beneath it.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// Set by ExitScreen; the screen is removed once its transition off ends.
        /// </summary>
        public bool IsExiting { get; set; }

        public TimeSpan TransitionOnTime { get; protected set; } = TimeSpan.Zero;

        public TimeSpan TransitionOffTime { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// 0 when fully shown, 1 when fully transitioned off.
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        /// <summary>
        /// 1 when fully shown, 0 when fully transitioned off.
        /// </summary>
        public float TransitionAlpha
        {
            get { return 1f - transitionPosition; }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        /// <summary>
        /// True while this screen has focus and is on or transitioning on.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active);
            }
        }
        #endregion

        #region Content
        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Moves the transition on or off. Unlike HandleInput this runs whether or not the screen
        /// has focus.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                screenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                    screenState = ScreenState.TransitionOff;
                else
                    screenState = ScreenState.Hidden;
            }
            else
            {
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                    screenState = ScreenState.TransitionOn;
                else
                    screenState = ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position by the elapsed time in the given direction. Returns false
        /// once the end of the transition is reached.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta;
            if (time == TimeSpan.Zero)
                delta = 1;
            else
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            transitionPosition += delta * direction;

            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called only for the screen that has focus.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Removes the screen at once when it has no transition off, else lets it transition off
        /// first.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }
        #endregion
    }
}
