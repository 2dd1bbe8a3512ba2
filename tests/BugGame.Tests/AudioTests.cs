/*
 * Each test resets the shared game through the fixture, emptying the screen stack and stopping all
 * sounds, then plays sounds or builds a screen and checks what is playing. The Collection
 * attribute gives these tests one GameFixture instance. Playing reads AudioManager's private list
 * by reflection and keeps instances in the Playing state, in list order.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using BugGame.Audio;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.Gameplay.Effects;
using BugGame.LevelProcessing;
using BugGame.ScreenManagerGroup;
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    /// <summary>
    /// AudioManager, through the game code that plays and stops sounds. The sounds are silent WAVs
    /// played through OpenAL's null output.
    /// </summary>
    [Collection("Game")]
    public class AudioTests
    {
        readonly GameFixture fixture;

        public AudioTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        static AudioManager Audio
        {
            get { return ScreenManager.audioManager; }
        }

        /// <summary>
        /// The names of the instances AudioManager holds that are playing now.
        /// </summary>
        static string[] Playing()
        {
            return GameFixture.Field<List<KeyValuePair<string, SoundEffectInstance>>>(Audio, "playing")
                .Where(entry => entry.Value.State == SoundState.Playing)
                .Select(entry => entry.Key)
                .ToArray();
        }

        [Fact]
        public void GameOverLeavesOnlyItsTunePlaying()
        {
            fixture.Reset();
            Audio.PlaySound("turtlemaze");
            Audio.PlaySound("crystal");
            // Assert.Equal compares the arrays element by element, so this also checks that the
            // list keeps the order the sounds were started in.
            Assert.Equal(new[] { "turtlemaze", "crystal" }, Playing());

            // Only the constructor runs and the screen is never added, so the test expects the
            // constructor itself to stop the other sounds and start its tune.
            new GameOverScreen(new Camera(Global.CameraScale));

            Assert.Equal(new[] { "princess mayonnaise" }, Playing());
        }

        [Fact]
        public void JumpSoundDoesNotStartAgainWhileItPlays()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            Level level = GameFixture.Field<Level>(gameplay, "level");
            Player player = level.Player;
            // The ladybug is spawned 24 units below the player, and hitBottom is called with it
            // directly.
            Event ladybug = level.spawnEvent(player.Position + new Vector2(0, 24), EVENT_ID.LADYBUG);

            // Two bounces off an enemy in a row, the second landing while the first jump sound
            // still plays.
            player.hitBottom(ladybug);
            Assert.Contains("jump_shortened", Playing());
            // Velocity is zeroed so the second bounce starts from the same state as the first.
            player.Velocity = Vector2.Zero;
            player.hitBottom(ladybug);

            Assert.Single(Playing(), name => name == "jump_shortened");
        }

        [Fact]
        public void LevelChangeTransitionStopsEverySound()
        {
            GameplayScreen gameplay = new GameplayScreen();
            fixture.Reset(gameplay);
            Level level = GameFixture.Field<Level>(gameplay, "level");
            Camera camera = GameFixture.Field<Camera>(gameplay, "camera");
            Audio.PlaySound("crystal");
            // Only crystal was played here; turtlemaze is expected to have been started by the
            // gameplay screen that Reset added.
            Assert.Contains("turtlemaze", Playing());
            Assert.Contains("crystal", Playing());

            new LevelChangeTransitionScreen(level, new WarpLocation("1-2", new Vector2(4, 4)), camera);

            Assert.Empty(Playing());
        }
    }
}
