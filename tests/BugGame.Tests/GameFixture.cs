using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BugGame.ScreenManagerGroup;
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// One started game for every test. Frames are driven with a fixed 16 ms step instead of the
    /// real clock.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public const int FrameMilliseconds = 16;

        public Game1 Game { get; private set; }
        public ScreenManager ScreenManager { get; private set; }

        /// <summary>
        /// The screen stack once the splash screen that Game1 starts with has gone.
        /// </summary>
        public Type[] ScreensAfterSplash { get; private set; }

        TimeSpan total = TimeSpan.Zero;

        public GameFixture()
        {
            Game = new Game1();
            // The first frame initializes the game: content, sounds and maps load.
            Game.RunOneFrame();
            ScreenManager = Game.ScreenManager;
            for (int i = 0; i < 1000 && !Has<MainMenuScreen>(); i++)
            {
                ScreenManager.Update(NextFrame());
            }
            ScreensAfterSplash = ScreenManager.GetScreens().Select(s => s.GetType()).ToArray();
        }

        public GameTime NextFrame()
        {
            total += TimeSpan.FromMilliseconds(FrameMilliseconds);
            return new GameTime(total, TimeSpan.FromMilliseconds(FrameMilliseconds));
        }

        public bool Has<T>() where T : GameScreen
        {
            return ScreenManager.GetScreens().Any(s => s is T);
        }

        public T Get<T>() where T : GameScreen
        {
            return ScreenManager.GetScreens().OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Empties the screen stack and adds the given screens for player one.
        /// </summary>
        public void Reset(params GameScreen[] screens)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                ScreenManager.RemoveScreen(screen);
            }
            ScreenManagerGroup.ScreenManager.audioManager.StopAllSounds();
            foreach (GameScreen screen in screens)
            {
                ScreenManager.AddScreen(screen, PlayerIndex.One);
            }
        }

        /// <summary>
        /// Runs the screen manager as the game does, drawing every frame.
        /// </summary>
        public void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                GameTime gameTime = NextFrame();
                ScreenManager.Update(gameTime);
                ScreenManager.Draw(gameTime);
            }
        }

        /// <summary>
        /// Runs until the condition holds, at most the given number of frames.
        /// </summary>
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Run(1);
            }
            return condition();
        }

        /// <summary>
        /// An input state with these keys down now and none down the frame before.
        /// </summary>
        public static InputState Keys(params Keys[] keys)
        {
            InputState input = new InputState();
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                input.CurrentKeyboardStates[i] = new KeyboardState(keys);
            }
            return input;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
