/*
 * Plays whole-stage flows through screen-manager frames: death by pit or timer and the restart,
 * game over, the end-tile time tally and move to 1-2, the battery path to the final cutscene and
 * main menu, and skipping that cutscene. Play is the shared driver: it runs one fixture frame at a
 * time and, when gameplay is on top, passes it the given input and updates it directly if it holds
 * no focus. Timed waits are written in milliseconds and divided by GameFixture.FrameMilliseconds,
 * so each check brackets when a step happens: nothing just before, the change a few frames later.
 * Text pagination is checked against the screen manager's font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.Gameplay.Effects;
using BugGame.LevelProcessing;
using BugGame.ScreenManagerGroup;
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    [Collection("Game")]
    public class StageTests
    {
        /// <summary>
        /// Integer division, so this rounds down to whole frames.
        /// </summary>
        const int FramesPerSecond = 1000 / GameFixture.FrameMilliseconds;

        readonly GameFixture fixture;

        public StageTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void FallingIntoThePitRestartsTheStageWithOneLifeFewer()
        {
            GameplayScreen gameplay = StartGame();
            Player player = PlayerOf(gameplay);
            Level level = LevelOf(gameplay);
            // From tile (45, 9) the player must fall to death within three seconds; the death
            // mantis follows within one frame and the transition within five seconds.
            player.Position = TileToPixel(45, 9);

            Assert.True(Play(gameplay, () => player.Health <= 0, 3 * FramesPerSecond));
            Assert.True(Play(gameplay, () => level.Events.Any(e => e.Type == "DeathMantis"), 1));
            Assert.True(Play(gameplay, () => fixture.Has<LevelChangeTransitionScreen>(), 5 * FramesPerSecond));
            Assert.Equal(2, player.Lives);

            Assert.True(fixture.RunUntil(() => !fixture.Has<LevelChangeTransitionScreen>(), 5 * FramesPerSecond));
            Assert.Equal("1-1", level.Name);
            // Restart puts the player back on start tile (4, 4) with health 1.
            Assert.Equal(new Vector2(4, 4), level.convertPositionToTilePosition(player.Position));
            Assert.Equal(1, player.Health);
        }

        [Fact]
        public void RunningOutOfTimeKillsThePlayerAndRestartsTheClock()
        {
            GameplayScreen gameplay = StartGame();
            Player player = PlayerOf(gameplay);
            Level level = LevelOf(gameplay);
            // A clock of 100 must run out within 10 frames.
            level.RemainingTimeAsInt = 100;

            Assert.True(Play(gameplay, () => player.Health <= 0, 10));
            Assert.True(Play(gameplay, () => level.Events.Any(e => e.Type == "DeathMantis"), 1));
            Assert.True(Play(gameplay, () => fixture.Has<LevelChangeTransitionScreen>(), 5 * FramesPerSecond));
            Assert.Equal(2, player.Lives);

            Assert.True(fixture.RunUntil(() => !fixture.Has<LevelChangeTransitionScreen>(), 5 * FramesPerSecond));
            Assert.Equal("1-1", level.Name);
            // The restart resets the clock to 200000, which the end-tile tally's per-1000 count
            // reads as 200 seconds.
            Assert.Equal(200000, level.RemainingTimeAsInt);
        }

        [Fact]
        public void LosingTheLastLifeShowsGameOverWithItsSong()
        {
            GameplayScreen gameplay = StartGame();
            Player player = PlayerOf(gameplay);
            // With no lives left the death leads to GameOverScreen, not the level-change
            // transition.
            player.Lives = 0;
            player.Position = TileToPixel(45, 9);

            Assert.True(Play(gameplay, () => fixture.Has<GameOverScreen>(), 8 * FramesPerSecond));
            Assert.False(fixture.Has<LevelChangeTransitionScreen>());
            Assert.True(ScreenManager.audioManager.IsSoundActive("princess mayonnaise"));
            Assert.True(fixture.RunUntil(() => !fixture.Has<GameplayScreen>(), FramesPerSecond));
        }

        [Fact]
        public void ReachingTheEndTileTalliesTheTimeAndArrivesInStage1To2()
        {
            GameplayScreen gameplay = StartGame();
            Player player = PlayerOf(gameplay);
            Level level = LevelOf(gameplay);
            // Starts at tile (94, 11) and walks right until the end tile is reached.
            player.Position = TileToPixel(94, 11);

            Assert.True(Play(gameplay, () => player.EndTile != null, FramesPerSecond, GameFixture.Keys(Keys.Right)));
            // Each frame of the tally turns a second, the last one partly run, into 10 points.
            int secondsLeft = (level.RemainingTimeAsInt + 999) / 1000;
            int scoreBefore = player.Score;
            Assert.True(Play(gameplay, () => level.RemainingTimeAsInt <= 0, secondsLeft + 2));
            Assert.Equal(scoreBefore + secondsLeft * 10, player.Score);
            Assert.Equal("0", level.RemainingTime);

            // Runs to two frames short of three seconds with no transition yet, then allows five
            // frames for it to appear.
            Play(gameplay, () => false, 3000 / GameFixture.FrameMilliseconds - 2);
            Assert.False(fixture.Has<LevelChangeTransitionScreen>());
            Assert.True(Play(gameplay, () => fixture.Has<LevelChangeTransitionScreen>(), 5));
            Assert.True(fixture.RunUntil(() => !fixture.Has<LevelChangeTransitionScreen>(), 5 * FramesPerSecond));
            Assert.Equal("1-2", level.Name);
            Assert.Null(player.EndTile);
            Assert.Equal(new Vector2(4, 4), level.convertPositionToTilePosition(player.Position));
        }

        [Fact]
        public void TakingTheBatteryLeadsThroughTheFinalCutsceneToTheMainMenu()
        {
            GameplayScreen gameplay = StartGame();
            Player player = PlayerOf(gameplay);
            Level level = LevelOf(gameplay);
            // Warps to 1-2 first; the player then walks right from tile (10, 11) into the battery.
            level.setStage(new WarpLocation("1-2", new Vector2(4, 4)));
            player.Position = TileToPixel(10, 11);

            Assert.True(Play(gameplay, () => player.CollidedWithBattery, FramesPerSecond, GameFixture.Keys(Keys.Right)));
            // Cutscene timing is bracketed the same way: none five frames before eight seconds,
            // then within ten frames; it lasts about 28 seconds before the main menu.
            Play(gameplay, () => false, 8000 / GameFixture.FrameMilliseconds - 5);
            Assert.False(fixture.Has<FinalCutscene>());
            Assert.True(Play(gameplay, () => fixture.Has<FinalCutscene>(), 10));

            fixture.Run(28000 / GameFixture.FrameMilliseconds - 5);
            Assert.True(fixture.Has<FinalCutscene>());
            Assert.True(fixture.RunUntil(() => fixture.Has<MainMenuScreen>(), FramesPerSecond));
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                fixture.ScreenManager.GetScreens().Select(s => s.GetType()).ToArray());
        }

        [Fact]
        public void EnterSkipsTheFinalCutsceneToTheMainMenu()
        {
            // Fixed seed 1 makes the cutscene's random choices the same on every run.
            FinalCutscene cutscene = new FinalCutscene(new Camera(Global.CameraScale), new Random(1));
            fixture.Reset(cutscene);
            fixture.Run(1);

            cutscene.HandleInput(GameFixture.Keys(Keys.Enter));

            Assert.True(fixture.RunUntil(() => fixture.Has<MainMenuScreen>(), 10));
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                fixture.ScreenManager.GetScreens().Select(s => s.GetType()).ToArray());
        }

        [Fact]
        public void FitTextToTextboxSplitsTextIntoPagesThatFitTheBox()
        {
            SpriteFont font = fixture.ScreenManager.Font;
            Rectangle box = new Rectangle(0, 0, 200, 80);
            Vector2 offset = new Vector2(9, 9);
            string text = "Sasha walks through the tall grass looking for the batteries that the bugs "
                + "took from the old lamp by the garden gate before the night comes down";

            // Each page's height plus the top offset must fit the box, and each line's width plus
            // the offset on both sides must fit its width.
            List<string> pages = Global.fitTextToTextbox(font, box, offset, Vector2.One, text);

            Assert.True(pages.Count > 1);
            foreach (string page in pages)
            {
                Assert.False(string.IsNullOrWhiteSpace(page));
                Assert.True(font.MeasureString(page.TrimEnd()).Y + offset.Y <= box.Height, page);
                foreach (string line in page.Split('\n'))
                {
                    Assert.True(font.MeasureString(line.TrimEnd()).X + offset.X * 2 <= box.Width, line);
                }
            }
            // Rejoining the pages and splitting on spaces and newlines must give back every word
            // in order, so no word is lost, split or repeated.
            string[] words = string.Join(" ", pages).Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(text.Split(' '), words);
        }

        /// <summary>
        /// A new game on stage 1-1, as the main menu starts it.
        /// </summary>
        GameplayScreen StartGame()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            return gameplay;
        }

        /// <summary>
        /// Plays frames through the screen manager until the condition holds. When the gameplay
        /// screen is on top but got no focus (the window is not active), it is also updated as
        /// the focused screen. The given input is handed to it each frame, as the screen manager
        /// does.
        /// </summary>
        bool Play(GameplayScreen gameplay, Func<bool> condition, int maxFrames, InputState input = null)
        {
            // Checks the condition before each frame, so none runs if it already holds; the return
            // value is the final check.
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                fixture.Run(1);
                GameScreen[] screens = fixture.ScreenManager.GetScreens();
                // Reference check against the last listed screen, the one on top.
                bool onTop = screens.Length > 0 && screens[screens.Length - 1] == gameplay;
                if (input != null && onTop)
                {
                    gameplay.HandleInput(input);
                }
                // Updated here only when on top, unfocused and not exiting, so a leaving screen is
                // not advanced.
                if (onTop && !gameplay.IsActive && !gameplay.IsExiting)
                {
                    gameplay.Update(fixture.NextFrame(), false, false);
                }
            }
            return condition();
        }

        static Player PlayerOf(GameplayScreen gameplay)
        {
            return GameFixture.Field<Player>(gameplay, "player");
        }

        static Level LevelOf(GameplayScreen gameplay)
        {
            return GameFixture.Field<Level>(gameplay, "level");
        }

        static Vector2 TileToPixel(int x, int y)
        {
            // Tile to pixel: tile index times the tile size on each axis.
            return new Vector2(x * Global.TileSizeX, y * Global.TileSizeY);
        }
    }
}
