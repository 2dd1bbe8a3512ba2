using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BugGame.Collision;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.Gameplay.Effects;
using BugGame.GraphicsProcessing;
using BugGame.LevelProcessing;
using BugGame.Screens;
using Xunit;

namespace BugGame.Tests
{
    /// <summary>
    /// Plays stage 1-1 through GameplayScreen as the game does each frame: Update, then the
    /// input for that frame. Tile (x, y) is at pixel (24x, 24y); the ground top is y 288.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        const int Tile = 24;
        const int GroundTop = 288;
        // Normal form: hitbox offset (2, 3), height 20, so standing on the ground puts Y at 265.
        const int StandingY = GroundTop - 23;
        // The blank look a broken brick switches to.
        const string Blank = "85";

        readonly GameFixture fixture;
        GameplayScreen screen;
        Player player;
        Level level;

        public PlayTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StageOneOneStartsAndPlayerFallsToRestOnTheGround()
        {
            Start();

            Assert.Equal("1-1", level.Name);
            Assert.Equal(new Vector2(4 * Tile, 4 * Tile), player.Position);
            Assert.False(player.IsOnSomething);

            StepUntil(() => player.IsOnSomething, 120);
            Step(10);

            Assert.True(player.IsOnSomething);
            Assert.Equal(GroundTop, player.HitboxWorld().Bottom);
            Assert.Equal(new Vector2(4 * Tile, StandingY), player.Position);
        }

        [Fact]
        public void PlayerWalksRunsFasterWithFAndJumpsHigherTheLongerSpaceIsHeld()
        {
            StartOnGround();

            // A short press and a long hold from the start tile, with nothing above. A jump can
            // only start on a frame that landed, which a standing player does every other frame,
            // so the short press lasts three frames.
            int tapApex = JumpApex(3);
            int holdApex = JumpApex(25);
            Assert.True(tapApex < GroundTop, "a short press of Space should lift the player off the ground");
            Assert.True(holdApex < tapApex - Tile, "holding Space should jump clearly higher than a short press: press reached " + tapApex + ", hold reached " + holdApex);

            // Walking, then running, from rest on open ground left of the brick wall at x 29.
            player.Position = new Vector2(10 * Tile, StandingY);
            float start = player.Position.X;
            Step(60, Keys.Right);
            float walked = player.Position.X - start;
            StepUntil(() => player.Velocity.X == 0, 120);
            start = player.Position.X;
            Step(60, Keys.Right, Keys.F);
            float ran = player.Position.X - start;

            Assert.True(walked > 0, "Right should move the player right");
            Assert.True(ran > walked, "holding F should cover more ground than walking: walked " + walked + ", ran " + ran);
        }

        [Fact]
        public void BumpingTheHelmetBlockTurnsItAndTheHelmetOnTopMakesTheBeetle()
        {
            StartOnGround();
            // Under the beetle helmet block "6" at (17, 9), whose bottom is at y 240.
            player.Position = new Vector2(17 * Tile, StandingY);
            Entity block = level.getTile(17, 9);

            StepUntil(() => block.Type != "6", 30, Keys.Space);

            Assert.Equal("434", block.Type);
            Assert.Contains(level.Events, e => e.Type == "171" && e.Position == new Vector2(17 * Tile, 8 * Tile));

            // Back on the ground, then dropped onto the block where the helmet sits.
            StepUntil(() => player.IsOnSomething, 120);
            player.Position = new Vector2(17 * Tile, 6 * Tile);
            StepUntil(() => player.Type != "Normal", 60);

            Assert.Equal("Beetle", player.Type);
            Assert.Equal(1000, player.Score);
            Assert.DoesNotContain(level.Events, e => e.Type == "171");
        }

        [Fact]
        public void BeetleJumpingIntoABrickBreaksItIntoFourPiecesForFiftyPoints()
        {
            StartOnGround();
            // Under the brick "87" at (25, 9); B turns the player into the Beetle.
            player.Position = new Vector2(25 * Tile + 1, StandingY);
            Step(1, Keys.B);
            Assert.Equal("Beetle", player.Type);
            StepUntil(() => !level.Events.Any(e => e.Type == "TransitionStar"), 100);
            Entity brick = level.getTile(25, 9);

            StepUntil(() => player.Score > 0, 30, Keys.Space);

            Assert.Equal(50, player.Score);
            Assert.Equal(Blank, brick.CurrentAnimation.Name);
            Assert.Equal(new[] { "Brick1", "Brick2", "Brick3", "Brick4" },
                level.Events.Where(e => e.Type.StartsWith("Brick")).Select(e => e.Type).OrderBy(t => t).ToArray());

            // The brick stays broken and passable, and is not counted again.
            Step(60);
            Assert.Equal(CollisionType.Passable, brick.CollisionType);
            Assert.Equal(50, player.Score);
        }

        [Fact]
        public void FallingOntoTheLadybugSquashesItScoresAndBouncesThePlayer()
        {
            StartOnGround();
            Event ladybug = level.Events.First(e => e.Type == "426");
            player.Position = new Vector2(ladybug.Position.X + 8, ladybug.Position.Y - 60);

            StepUntil(() => ladybug.Type != "426", 60);

            Assert.Equal("429", ladybug.Type);
            Assert.Equal(100, player.Score);
            int stompBottom = player.HitboxWorld().Bottom;
            int apexBottom = stompBottom;
            for (int i = 0; i < 30; i++)
            {
                Step(1);
                apexBottom = Math.Min(apexBottom, player.HitboxWorld().Bottom);
            }
            Assert.True(apexBottom < stompBottom - Tile, "the player should bounce off the ladybug: stomped at " + stompBottom + ", highest " + apexBottom);
        }

        [Fact]
        public void StompedRolyPolyRollsUpAndAKickSendsItRolling()
        {
            StartOnGround();
            Event rolyPoly = level.Events.First(e => e.Type == "341");
            // The ladybug nearby would walk into the player meanwhile.
            level.removeEvent(level.Events.First(e => e.Type == "426"));
            player.Position = new Vector2(rolyPoly.Position.X + 8, rolyPoly.Position.Y - 60);
            StepUntil(() => rolyPoly.Type != "341", 60);
            Assert.Equal("345", rolyPoly.Type);

            // Once the stomp's bounce is over, walk into it from beside it.
            Step(60);
            player.Position = new Vector2(rolyPoly.HitboxWorld().Left - 30, StandingY);
            Step(10);
            StepUntil(() => rolyPoly.Type == "344", 60, Keys.Right);
            float kickedAt = rolyPoly.Position.X;
            Step(20);
            Assert.True(rolyPoly.Position.X > kickedAt + Tile, "the kicked roly poly should roll away to the right");
        }

        [Fact]
        public void FlyCrossesTheAirAndWaterWalkerHopsWhenThePlayerComesNear()
        {
            StartOnGround();
            Event fly = level.Events.First(e => e.Type == "2551");
            Event walker = level.Events.First(e => e.Type == "1956");
            float flyStart = fly.Position.X;
            float flyHeight = fly.Position.Y;
            float walkerHome = walker.Position.Y;

            player.Position = new Vector2(walker.Position.X - 40, StandingY);
            StepUntil(() => walker.Position.Y < walkerHome - Tile / 2, 60);
            Assert.NotEqual(flyStart, fly.Position.X);
            Assert.Equal(flyHeight, fly.Position.Y);
        }

        [Fact]
        public void BeetleWalkingIntoTheLadybugLosesTheHelmetAndIsInvincibleForAWhile()
        {
            StartOnGround();
            Event ladybug = level.Events.First(e => e.Type == "426");
            player.Position = new Vector2(ladybug.HitboxWorld().Left - 40, StandingY);
            Step(1, Keys.B);
            StepUntil(() => !level.Events.Any(e => e.Type == "TransitionStar"), 100);
            Assert.Equal(2, player.Health);

            StepUntil(() => player.Type != "Beetle", 200, Keys.Right);

            Assert.Equal("Normal", player.Type);
            Assert.Equal(1, player.Health);
            Assert.Contains(level.Events, e => e.Type == "174");

            // Keeps walking into the ladybug for a second: the contacts do no harm.
            int contacts = 0;
            for (int i = 0; i < 60; i++)
            {
                Step(1, Keys.Right);
                Rectangle reach = player.HitboxWorld();
                reach.Inflate(1, 0);
                if (reach.Intersects(ladybug.HitboxWorld()))
                {
                    contacts++;
                }
            }
            Assert.True(contacts > 0, "the player should have touched the ladybug again");
            Assert.Equal(1, player.Health);
            Assert.Equal("Normal", player.Type);
        }

        [Fact]
        public void WalkingThroughTheHollowBricksDarkensTheTunnelUntilTheReverser()
        {
            StartOnGround();
            // One tile in front of the hollow bricks "94" at x 66..70; the reverser "95" is at x 72.
            player.Position = new Vector2(65 * Tile, StandingY);
            Entity[] hollow = Enumerable.Range(66, 5).SelectMany(x => Enumerable.Range(9, 3).Select(y => level.getTile(x, y))).ToArray();
            Assert.All(hollow, t => Assert.Equal("94", t.Type));
            bool darkened = false;
            bool hidden = false;

            for (int i = 0; i < 240 && player.HitboxWorld().Left < 73 * Tile; i++)
            {
                Step(1, Keys.Right);
                if (level.color == Color.Black)
                {
                    darkened = true;
                    hidden = hollow.All(t => !t.Visible);
                }
            }

            Assert.True(darkened, "the tunnel never turned dark; the player stopped with hitbox " + player.HitboxWorld());
            Assert.True(hidden, "the hollow bricks should be hidden while inside the tunnel");
            Assert.True(player.HitboxWorld().Left >= 73 * Tile, "the player should walk past the reverser; hitbox " + player.HitboxWorld());
            Assert.Equal(Color.White, level.color);
            Assert.All(hollow, t => Assert.True(t.Visible));
        }

        [Fact]
        public void SleepingWaiterStaysOutOfThePoolAndHopsOncePassed()
        {
            StartOnGround();
            Event waiter = level.Events.First(e => e.Type == "2126");
            Assert.False(waiter.Active);
            // Asleep it is inactive, but the pool must not hand it out for a new event.
            Event popup = level.spawnEvent(Vector2.Zero, "1106");
            Assert.NotSame(waiter, popup);
            Assert.Equal("2126", waiter.Type);

            float floor = waiter.Position.Y;
            player.Position = new Vector2(waiter.Position.X + 3 * Tile, StandingY);
            StepUntil(() => waiter.Active, 10);
            StepUntil(() => waiter.Position.Y < floor - Tile / 2, 300);
        }

        [Fact]
        public void FallingIntoWaterSplashes()
        {
            StartOnGround();
            // Water "92" fills row 12 at x 54..57, over solid ground.
            player.Position = new Vector2(57 * Tile, 8 * Tile);
            StepUntil(() => level.Events.Any(e => e.Type == "1286"), 120);
        }

        [Fact]
        public void SkiddingDropsLeaves()
        {
            StartOnGround();
            player.Position = new Vector2(10 * Tile, StandingY);
            Step(40, Keys.Right, Keys.F);
            StepUntil(() => level.Events.Any(e => e.Type == "2636"), 30, Keys.Left);
        }

        [Fact]
        public void GrasshopperJumpsHigherAndButterflyHoversLeavingStars()
        {
            StartOnGround();
            int normalApex = JumpApex(25);

            player.SwitchType("Grasshopper");
            // Play stands still while the transition star shrinks.
            StepUntil(() => !level.Events.Any(e => e.Type == "TransitionStar"), 100);
            StepUntil(() => player.IsOnSomething, 120);
            int grasshopperApex = JumpApex(25);
            Assert.True(grasshopperApex < normalApex - Tile / 2, "the grasshopper should jump higher: " + grasshopperApex + " against " + normalApex);

            player.SwitchType("Butterfly");
            // Play stands still while the transition star shrinks.
            StepUntil(() => !level.Events.Any(e => e.Type == "TransitionStar"), 100);
            StepUntil(() => player.IsOnSomething, 120);
            // Jump, let go, then hold Space again in the air.
            Step(12, Keys.Space);
            Step(2);
            Step(5, Keys.Space);
            float hoverHeight = player.Position.Y;
            Step(20, Keys.Space);
            Assert.Equal(hoverHeight, player.Position.Y);
            Assert.Contains(level.Events, e => e.Type == "2806");
        }

        [Fact]
        public void ANewStageSetsTheCameraWhereItsNextUpdateKeepsIt()
        {
            Start();
            Camera camera = level.Camera;

            // A warp into the middle of 1-1, far from the left edge.
            level.setStage(new WarpLocation("1-1", new Vector2(60, 10)));
            Vector2 set = camera.offSet;
            camera.Update(player);

            // Half the 640-wide view left of the player, one tile further on.
            Assert.Equal(60 * Tile + Tile - 320, set.X);
            Assert.InRange(camera.offSet.X, set.X - 1, set.X + 1);
        }

        [Fact]
        public void RunningAtFullSpeedFallsTheSameWayLeftAndRight()
        {
            StartOnGround();
            Vector2 right = FallAtFullSpeed(2 * Tile, Keys.Right);
            Vector2 left = FallAtFullSpeed(27 * Tile, Keys.Left);

            Assert.Equal(new Vector2(Global.accelerationY + 200, Global.maxVelocityY + 100), right);
            Assert.Equal(right, left);
        }

        [Fact]
        public void ParallaxLayersScrollAtTheirOwnSpeedAndSpacing()
        {
            Start();
            BackgroundManager background = GameFixture.Field<BackgroundManager>(screen, "backgroundManager");
            // A view raised above the stage holds every layer's tiles, so none wraps round.
            Camera.viewPort = new Rectangle(100, -200, Global.ScreenWidth, Global.ScreenHeight);

            background.Update(fixture.NextFrame(), new Vector2(230, 0));

            List<Sprite> sprites = background.Sprites;
            for (int a = 4; a < 13; a++)
            {
                Assert.Equal(-640 + (a - 4) * 160, sprites[a].Position.X);
            }
            // The third layer, sprites 18-23, and the fourth, 24-29.
            for (int a = 18; a < 24; a++)
            {
                Assert.Equal(230 / 3.3f + (a - 18) * 133, sprites[a].Position.X, 2);
            }
            for (int a = 24; a < 30; a++)
            {
                Assert.Equal(230 / 2.3f + (a - 24) * 107, sprites[a].Position.X, 2);
            }
        }

        void Start()
        {
            screen = new GameplayScreen();
            fixture.Reset(screen);
            player = GameFixture.Field<Player>(screen, "player");
            level = GameFixture.Field<Level>(screen, "level");
        }

        void StartOnGround()
        {
            Start();
            StepUntil(() => player.IsOnSomething, 120);
        }

        /// <summary>
        /// One game frame per step, with the given keys held.
        /// </summary>
        void Step(int frames, params Keys[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                screen.Update(fixture.NextFrame(), false, false);
                screen.HandleInput(GameFixture.Keys(keys));
            }
        }

        void StepUntil(Func<bool> condition, int maxFrames, params Keys[] keys)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Step(1, keys);
            }
            Assert.True(condition(), "condition not reached in " + maxFrames + " frames; player at " + player.Position);
        }

        /// <summary>
        /// Runs with F from the given X to full speed, then returns the strongest fall
        /// acceleration and speed limit set over the next four frames; a running player on the
        /// ground falls every other frame, between landings.
        /// </summary>
        Vector2 FallAtFullSpeed(int x, Keys direction)
        {
            int sign = direction == Keys.Right ? 1 : -1;
            player.Position = new Vector2(x, StandingY);
            StepUntil(() => player.Velocity.X * sign >= Global.maxVelocityXRunning, 120, direction, Keys.F);
            Vector2 fall = Vector2.Zero;
            for (int i = 0; i < 4; i++)
            {
                Step(1, direction, Keys.F);
                fall = Vector2.Max(fall, new Vector2(player.Acceleration.Y, player.MaxVelocity.Y));
            }
            return fall;
        }

        /// <summary>
        /// Holds Space for the given frames, lets go, and returns the highest hitbox bottom
        /// reached before landing again.
        /// </summary>
        int JumpApex(int heldFrames)
        {
            int apex = player.HitboxWorld().Bottom;
            for (int i = 0; i < 200 && (i < 2 || !player.IsOnSomething); i++)
            {
                Step(1, i < heldFrames ? new[] { Keys.Space } : new Keys[0]);
                apex = Math.Min(apex, player.HitboxWorld().Bottom);
            }
            Assert.True(player.IsOnSomething);
            return apex;
        }
    }
}
