/*
 * Checks animation timing, the bump path of a block, an entity falling onto the ground, and how
 * pooled events are reset. The animation test adds temporary entries to the global frame and
 * animation dictionaries and removes them in finally, since those dictionaries are shared with
 * every other test. The collision and pool tests reach the gameplay screen's private level and
 * collision handler by reflection.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BugGame.Collision;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.GraphicsProcessing;
using BugGame.LevelProcessing;
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    /// <summary>
    /// Sprites, timers, paths, pools and shared types.
    /// </summary>
    [Collection("Game")]
    public class SpriteTests
    {
        /// <summary>
        /// Row 12 times the 24-pixel tile: 288.
        /// </summary>
        const int GroundTop = 12 * 24;

        readonly GameFixture fixture;

        public SpriteTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AnimationStepsLoopsAndHoldsItsLastFrame()
        {
            string[] frames = { "TestStepA", "TestStepB", "TestStepC" };
            for (int i = 0; i < frames.Length; i++)
            {
                // Three 24-wide frames side by side, with source X at 0, 24 and 48.
                Global.frameDictionary[frames[i]] = new Frame(new Rectangle(24 * i, 0, 24, 24), 0);
            }
            Global.animationDictionary["TestSteps"] = new List<string>(frames);
            try
            {
                Animation animation = Animation.getAnimation("TestSteps");

                // 127 leaves frame 0 and one more step passes 128, so a frame lasts 128 at
                // multiplier 1.
                animation.Update(127);
                Assert.Equal(0, animation.CurrentFrameIndex);
                animation.Update(1);
                Assert.Equal(new Rectangle(24, 0, 24, 24), animation.SourceRectangle);
                // Two more 128 steps go 1 to 2 to 0, showing the default loop wraps.
                animation.Update(128);
                animation.Update(128);
                Assert.Equal(0, animation.CurrentFrameIndex);

                // At half speed a frame lasts twice as long.
                animation.AnimationMultiplier = 0.5f;
                // At 0.5 a 128 step adds only half a frame, so it takes two steps, 256 in all, to
                // advance.
                animation.Update(128);
                Assert.Equal(0, animation.CurrentFrameIndex);
                animation.Update(128);
                Assert.Equal(1, animation.CurrentFrameIndex);
                animation.AnimationMultiplier = 1;

                animation.Looped = false;
                animation.HoldLastFrame = true;
                // Four steps from the first frame: a wrap would end on the second frame.
                for (int i = 0; i < 4; i++)
                {
                    animation.Update(128);
                }
                // X 48 is the third and last frame.
                Assert.Equal(new Rectangle(48, 0, 24, 24), animation.SourceRectangle);
            }
            finally
            {
                // Cleanup runs even when an assert fails, so later tests never see these test
                // entries.
                Global.animationDictionary.Remove("TestSteps");
                foreach (string frame in frames)
                {
                    Global.frameDictionary.Remove(frame);
                }
            }
        }

        [Fact]
        public void BumpedBlockRisesFourPixelsAndSettlesBack()
        {
            Global.ImageSize = new Vector2(2048, 2048);
            Vector2 start = new Vector2(240, 216);
            Entity block = new Entity(fixture.ScreenManager.SpriteSheet);
            block.Activate(start, "9", null, Facing.right);

            // Each frame is checked for the peak, 4 pixels up at scale 1.1; the loop stops once
            // the path clears, with a 100-frame cap.
            Entity.SetToBounce(block);
            bool toppedOut = false;
            for (int i = 0; i < 100 && block.Path != null; i++)
            {
                block.Update(fixture.NextFrame());
                toppedOut |= block.Position == start - new Vector2(0, 4) && block.Scale == new Vector2(1.1f, 1.1f);
            }

            Assert.True(toppedOut);
            Assert.Null(block.Path);
            Assert.Equal(start, block.Position);
            Assert.Equal(Vector2.One, block.Scale);
        }

        [Fact]
        public void FallingEntityIsPushedOutOfTheGroundAndLands()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            Level level = GameFixture.Field<Level>(gameplay, "level");
            CollisionHandler collisionHandler = GameFixture.Field<CollisionHandler>(gameplay, "collisionHandler");
            // Spawns at x 864, y 200, above the 288 ground, and is marked airborne so it falls.
            Event ladybug = level.spawnEvent(new Vector2(36 * 24, 200), EVENT_ID.LADYBUG);
            ladybug.IsOnSomething = false;

            for (int i = 0; i < 90; i++)
            {
                // Level update, then collision resolution, each frame, so every fall step is
                // pushed back out before the next.
                level.Update(fixture.NextFrame());
                collisionHandler.resolveCollisionWithLevel(level.Events, level);
            }

            Assert.Equal(GroundTop, ladybug.HitboxWorld().Bottom);
            Assert.True(ladybug.IsOnSomething);
        }

        [Fact]
        public void PooledEventComesBackUnspunAndUnshrunk()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            Level level = GameFixture.Field<Level>(gameplay, "level");
            Event star = level.spawnEvent(new Vector2(480, 120), EVENT_ID.TRANSITION_STAR);
            // Three updates spin the star, so the rotation check below shows the pooled object had
            // state to reset.
            for (int i = 0; i < 3; i++)
            {
                star.Update(fixture.NextFrame());
            }
            Assert.NotEqual(0f, GameFixture.Field<float>(star, "rotation"));

            level.removeEvent(star);
            // Removing and then spawning at once hands back the same object, now a ladybug, with
            // scale, spin, shrink and rotation reset.
            Event again = level.spawnEvent(new Vector2(480, 120), EVENT_ID.LADYBUG);

            Assert.Same(star, again);
            Assert.Equal(Vector2.One, again.Scale);
            Assert.Equal(0f, again.RotateAmount);
            Assert.Equal(Vector2.Zero, again.ShrinkAmount);
            Assert.Equal(0f, GameFixture.Field<float>(again, "rotation"));
        }
    }
}
