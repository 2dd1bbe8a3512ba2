/*
 * Drives the player character on top of the physics entity. HandleInput turns buttons into run,
 * dash, jump, hover and walking changes to velocity and its limits. The four hit callbacks react
 * to whatever the physics step reports touching. Update advances the timers, ends dashes and
 * hovers, flashes during invincibility, and picks animations and trail effects. The inherited type
 * string selects the form (NORMAL, BEETLE, GRASSHOPPER or BUTTERFLY), and health, dashing,
 * stunned, hovering, canJump and forceJump carry state between these calls. Helmet pickups go
 * through SwitchType and damage goes through ProcessDamage; both paths end in ProcessType, which
 * reloads the form's tuning.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace BugGame.Gameplay
{
    /// <summary>
    /// The inherited Timers dictionary, velocity, drag, maxVelocity and acceleration are what
    /// nearly every method here adjusts. A value written by one method can be overwritten by
    /// another later in the same frame, so a tuning change has to be checked against HandleInput,
    /// Update, StopDashing and ProcessType together.
    /// </summary>
    public class Player : BugGame.Physics.PhysicsEntity
    {
        #region Fields
        // timer names (for use with Dictionary)
        private const string JUMP_TIMER_NAME = "JumpTimer";
        /// <summary>
        /// These strings are only keys into Timers and must match the keys passed to Timers.Add in
        /// the constructor. The indexer lookups, such as the one in hitTop, need the key to be
        /// present.
        /// </summary>
        private const string HOVER_TIMER_NAME = "HoverTimer";
        private const string DASH_TIMER_NAME = "DashTimer";
        private const string NO_DASH_TIMER_NAME = "NoDashTimer";
        private const string LEAF_TIMER_NAME = "LeafTimer";
        private const string WHITE_BEETLE_TIMER_NAME = "WhiteBeetleTimer";
        /// <summary>
        /// Despite its name this is a timer key, the one that spaces the white grasshopper trail;
        /// GRASSHOPPER_WHITE below is the event spawned when it fires.
        /// </summary>
        private const string WHITE_GRASSHOPPER_NAME = "WhiteGrassHopper";
        private const string STARS_TIMER_NAME = "StarsTimerName";

        // animation names (for use with Dictionary) 
        private const string STANDING_NORMAL = "StandingNormal";
        /// <summary>
        /// Most of these are passed to SwitchAnimation. RUNNING_BEETLE_LOW_WHITE and
        /// GRASSHOPPER_WHITE are instead passed to Level.spawnEvent as event types for the dash and
        /// grasshopper trails.
        /// </summary>
        private const string WALKING_NORMAL = "WalkingNormal";
        private const string RUNNING_NORMAL = "RunningNormal";
        private const string JUMPING_NORMAL = "JumpingNormal";
        private const string SKIDDING_NORMAL = "SkiddingNormal";
        private const string STANDING_BEETLE = "StandingBeetle";
        private const string WALKING_BEETLE = "WalkingBeetle";
        private const string RUNNING_BEETLE = "RunningBeetle";
        private const string JUMPING_BEETLE = "JumpingBeetle";
        private const string SKIDDING_BEETLE = "SkiddingBeetle";
        private const string RUNNING_BEETLE_LOW = "RunningBeetleLow";
        private const string RUNNING_BEETLE_LOW_WHITE = "RunningBeetleLowWhite";
        private const string STANDING_GRASSHOPPER = "StandingGrasshopper";
        private const string WALKING_GRASSHOPPER = "WalkingGrasshopper";
        private const string RUNNING_GRASSHOPPER = "RunningGrasshopper";
        private const string JUMPING_GRASSHOPPER = "JumpingGrasshopper";
        private const string SKIDDING_GRASSHOPPER = "SkiddingGrasshopper";
        private const string GRASSHOPPER_WHITE = "GrasshopperWhite";
        private const string STANDING_BUTTERFLY = "StandingButterfly";
        private const string WALKING_BUTTERFLY = "WalkingButterfly";
        private const string RUNNING_BUTTERFLY = "RunningButterfly";
        private const string JUMPING_BUTTERFLY = "JumpingButterfly";
        private const string SKIDDING_BUTTERFLY = "SkiddingButterfly";
 
        /// <summary>
        /// HandleInput resets this to the global walk speed, or eases it toward the run speed while
        /// the run input is held. ProcessType also resets it on every form change.
        /// </summary>
        private int walkSpeed; // forward momentum will increase by this one much per tick
        /// <summary>
        /// Subtracted from velocity.Y, since upward is negative Y. It is used both for the player's
        /// own jumps and for the bounce after stomping or dashing into an enemy.
        /// </summary>
        private int jumpSpeed; // jump momentum

        /// <summary>
        /// Set from outside through the Talking property; HandleInput clears it, together with
        /// talkingTo, on a new A or Z press.
        /// </summary>
        private bool talking;
        /// <summary>
        /// Set true by any accepted bottom contact or by a dash bounce, and cleared in HandleInput
        /// when no jump input is held. A released jump therefore cannot restart until the next
        /// landing.
        /// </summary>
        private bool canJump;
        private bool wasJumping;
        /// <summary>
        /// While true, Update pins horizontal speed to the running maximum in the facing direction,
        /// and HandleInput skips left/right input.
        /// </summary>
        private bool dashing;
        /// <summary>
        /// Set when the dash timer runs out. It blocks a new dash in HandleInput until the no-dash
        /// timer completes in Update.
        /// </summary>
        private bool stunned;

        /// <summary>
        /// Set when the battery is touched from any side and cleared by SoftReset.
        /// </summary>
        private bool collidedWithBattery;

        // for win condition
        public Event EndTile;

        /// <summary>
        /// Keeps the touched battery after it has been removed from the level, so it can still be
        /// reached once the flag above is set.
        /// </summary>
        public Event Battery;

        // Process talking
        private Event talkingTo;

        // Info for warps
        private BugGame.Gameplay.Effects.WarpLocation lastKnownPosition;
        /// <summary>
        /// HandleInput compares this with the current tile each call and sets canWarp true whenever
        /// they differ; Activate clears canWarp.
        /// </summary>
        private Vector2 lastTilePosition;
        private bool canWarp;

        // running
        private bool isRunning;
        /// <summary>
        /// Recomputed at the start of every Update from the current horizontal speed, so a value
        /// set through the property lasts only until then.
        /// </summary>
        private bool runningFullSpeed;

        /// <summary>
        /// The string fields are zero-padded copies that are rebuilt by addScore, AddCrystal and
        /// Activate. Setting Score, Lives or CrystalCount through their properties does not rebuild
        /// them.
        /// </summary>
        private int score;
        private string scoreString;
        private int crystalCount;
        private string crystalCountString;

        private int lives;
        private string livesString;

        /// <summary>
        /// Only a butterfly can keep this true; Update clears it every frame for the other three
        /// forms.
        /// </summary>
        private bool hovering; // For Butterfly mode

        // 1 health => normal; 2 health => special; 0 health = dead
        private int health;

        // For Butterfly Wings
        private BugGame.GraphicsProcessing.AnimatedSprite butterflyWings;
        #endregion

        #region Properties

        public bool CollidedWithBattery
        {
            get { return collidedWithBattery; }
            set { collidedWithBattery = value; }
        }

        public bool Dashing
        {
            get { return dashing; }
            set { dashing = value; }
        }

        public bool Talking
        {
            get { return talking; }
            set { talking = value; }
        }

        public Event TalkingTo
        {
            get { return talkingTo; }
            set { talkingTo = value; }
        }

        public BugGame.Gameplay.Effects.WarpLocation LastKnownPosition
        {
            get { return lastKnownPosition; }
            set { lastKnownPosition = value; }
        }

        public Vector2 LastTilePosition
        {
            get { return lastTilePosition; }
            set { lastTilePosition = value; }
        }

        public bool RunningFullSpeed
        {
            get { return runningFullSpeed; }
            set { runningFullSpeed = value; }
        }

        public bool CanWarp
        {
            get { return canWarp; }
            set { canWarp = value; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// The hitbox and hitboxOffset arguments go to the base but are overwritten below, and
        /// Activate sets them again for the form. Score and lives start here and are not reset by
        /// Activate, so they survive form changes.
        /// </summary>
        public Player(Vector2 position,
                    Color color,
                    Texture2D texture,
                    float rotation,
                    Vector2 origin,
                    Vector2 scale,
                    SpriteEffects spriteEffects,
                    float layer,
                    BugGame.GraphicsProcessing.Animation currentAnimation,
                    Rectangle hitbox,
                    Vector2 hitboxOffset,
                    BugGame.Collision.CollisionType collisionType,
                    bool movable,
                    bool active,
                    bool visible,
                    Vector2 velocity,
                    Vector2 acceleration,
                    Vector2 drag,
                    Vector2 maxVelocity
                    , BugGame.Collision.CollisionHandler localCollisionHandler
            )
            : base(position, color, texture, rotation, origin, scale, spriteEffects, layer, currentAnimation,
                            hitbox, hitboxOffset, collisionType, movable, active, visible, velocity,
                            acceleration, drag, maxVelocity, localCollisionHandler)
            {
            // jump timer: minMilliseconds refers to the minimum time between jumps
            Timers.Add(JUMP_TIMER_NAME, new Common.TimerCustom(250));
            // The forced-jump timer is looked up here rather than added, so it must already be in
            // Timers when this runs. HandleInput advances it by 16 per call, so 96 covers about
            // six calls of forced upward impulse.
            Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 96;
            // Update advances these timers by elapsed game time and resets each one after it
            // fires. Their values set the length of a hover and a dash, the stun after a dash, and
            // the spacing between spawned leaves, white trails and stars.
            Timers.Add(HOVER_TIMER_NAME, new Common.TimerCustom(1500));
            Timers.Add(DASH_TIMER_NAME, new Common.TimerCustom(400));
            Timers.Add(NO_DASH_TIMER_NAME, new Common.TimerCustom(50));
            Timers.Add(LEAF_TIMER_NAME, new Common.TimerCustom(88));
            Timers.Add(WHITE_BEETLE_TIMER_NAME, new Common.TimerCustom(55));
            Timers.Add(WHITE_GRASSHOPPER_NAME, new Common.TimerCustom(55));
            Timers.Add(STARS_TIMER_NAME, new Common.TimerCustom(110));

            // Activate pads these counts into their display strings. It does not reset them, so
            // they carry across every later Activate.
            score = 0;
            scoreString = "0";
            // This is set before any Activate call, so the null-or-empty check in Activate sees
            // NORMAL unless something else has cleared the field in between.
            type = NORMAL;
            hovering = false;

            // livesString is built from this in Activate and rebuilt only when AddCrystal awards a
            // life.
            lives = 3;

            // Create animation list
            this.hitbox = new Rectangle(0, 0, 18, 20);
            // Places the 18x20 box inside the sprite. Activate, UpdateHitboxWithType and the two
            // switch methods replace these values per form: (2,3) for normal and (2,27) for the
            // helmet forms.
            this.hitboxOffset = new Vector2(3, 3);

            // Initialize Butterfly Wings
            butterflyWings = new GraphicsProcessing.AnimatedSprite(this.position, this.color,
                texture, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None,
                this.layer + 0.000002f, GraphicsProcessing.Animation.getAnimation("ButterflyWings"));
        }

        /// <summary>
        /// Runs on spawn, and again from SwitchType on every change of form. Everything it resets
        /// therefore also resets on a helmet pickup: the animation, the layer, talking, canWarp,
        /// invincibility and health before ProcessType raises it.
        /// </summary>
        public override void Activate(Vector2 position, string type, BugGame.LevelProcessing.Level level, BugGame.Gameplay.Facing facing)
        {
            base.Activate(position, type, level, facing);

            // if nothing was put in via level or set somewhere else, use the given type
            if (this.type == null || this.type.Equals(""))
            {
                // A type already set by level data or a setter wins; only a null or empty field
                // falls back to the argument.
                this.type = type;
            }

            // Starts in the normal standing animation whatever the form; Update chooses the form's
            // own animation on its next pass.
            SwitchAnimation(STANDING_NORMAL);
            movable = true;
            layer = Common.Global.playerLayer;
            talking = false;
            talkingTo = null;
            canWarp = false;

            // ProcessType below raises this to 2 for the three helmet forms. A type it does not
            // recognise leaves 1.
            health = 1;

            // Ending invincibility here means the next Update takes its else branch, which
            // restores white colour and visibility. That branch also undoes the Visible = false
            // set by SwitchType.
            Timers[HIT_INVINCIBLE_TIMER].ForceComplete();

            // Tuning follows the type argument, while UpdateHitboxWithType reads the field as
            // base.Activate and the check above left it.
            ProcessType(type);
            UpdateHitboxWithType();

            // PadLeft only adds zeros to the left and never trims. A score of 1234 shows as
            // "0001234", 3 lives as "003" and 7 crystals as "07", while a score over 9,999,999
            // shows every digit.
            scoreString = score.ToString().PadLeft(7, '0');
            livesString = lives.ToString().PadLeft(3, '0');
            crystalCountString = crystalCount.ToString().PadLeft(2, '0');

            // Keep Butterfly Wings in the right place
            butterflyWings.Layer = this.layer + 0.000002f;
        }

        /// <summary>
        /// All four forms load the same global walk, jump, drag and limit values and differ only in
        /// health and the grasshopper's vertical limit. An unrecognised type changes nothing. Since
        /// this ends both switch methods, it also puts walkSpeed and drag.X back to walking values
        /// until HandleInput's run branch applies again.
        /// </summary>
        private void ProcessType(String type)
        {
            switch (type)
            {
                case NORMAL:
                    walkSpeed = Common.Global.walkSpeed;
                    jumpSpeed = Common.Global.jumpSpeed;
                    drag.X = Common.Global.dragX;
                    drag.Y = Common.Global.dragY;
                    maxVelocity.X = Common.Global.maxVelocityX;
                    maxVelocity.Y = Common.Global.maxVelocityY;
                    acceleration.Y = Common.Global.accelerationY;

                    health = 1;
                    break;
                case BEETLE:
                    walkSpeed = Common.Global.walkSpeed;
                    jumpSpeed = Common.Global.jumpSpeed;
                    drag.X = Common.Global.dragX;
                    drag.Y = Common.Global.dragY;
                    maxVelocity.X = Common.Global.maxVelocityX;
                    maxVelocity.Y = Common.Global.maxVelocityY;
                    acceleration.Y = Common.Global.accelerationY;

                    health = 2;
                    break;
                case GRASSHOPPER:
                    walkSpeed = Common.Global.walkSpeed;
                    jumpSpeed = Common.Global.jumpSpeed;
                    drag.X = Common.Global.dragX;
                    drag.Y = Common.Global.dragY;
                    maxVelocity.X = Common.Global.maxVelocityX;
                    // The grasshopper's vertical cap is 1.5 times the base. HandleInput reapplies
                    // it every call, but its falling branch and StopDashing set the base cap
                    // again.
                    maxVelocity.Y = Common.Global.maxVelocityY * 1.5f;
                    acceleration.Y = Common.Global.accelerationY;

                    health = 2;
                    break;
                case BUTTERFLY:
                    walkSpeed = Common.Global.walkSpeed;
                    jumpSpeed = Common.Global.jumpSpeed;
                    drag.X = Common.Global.dragX;
                    drag.Y = Common.Global.dragY;
                    maxVelocity.X = Common.Global.maxVelocityX;
                    maxVelocity.Y = Common.Global.maxVelocityY;
                    acceleration.Y = Common.Global.accelerationY;

                    health = 2;
                    break;
            }
        }

        /// <summary>
        /// Nothing happens while the invincibility timer runs. A falling, airborne player is
        /// treated as landing on the entity and takes no damage here; hitBottom handles that
        /// contact. A dashing player is also spared.
        /// </summary>
        protected void ProcessDamage(BugGame.Collision.Entity entity)
        {
            // Only exhibit the behavior if it is not invincible
            if (isTimerDone(HIT_INVINCIBLE_TIMER))
            {
                // disregard if jumping on an entity
                if (!isOnSomething && velocity.Y > 0)
                    return;
                // disregard if dashing
                if (dashing)
                    return;
                // Play damage sound
                ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("damage");
                
                // Health runs 2, 1, 0; restarting the invincibility timer makes Update flash the
                // player and blocks further hits until it completes.
                health--;
                resetTimer(HIT_INVINCIBLE_TIMER);

                // After the decrement, health 1 means the player was in a helmet form, so it
                // reverts to normal and drops the helmet. From 1 the player falls to 0 and the
                // form is left as it was, so anything reading Health sees 0.
                if (health >= 1)
                {
                    SwitchTypeNoAnimation(NORMAL);
                }
            }
        }


        #endregion

        #region Collision Handlers
        /// <summary>
        /// Runs when the player's left side meets an entity. Event pickups are removed and return
        /// at once, so they never block. Enemies either bounce a dashing player upward or go to
        /// ProcessDamage. Bricks and vines are checked next, and whatever is still impassable then
        /// decides whether base.hitLeft stops the player.
        /// </summary>
        public override void hitLeft(BugGame.Collision.Entity entity)
        {
            if (entity is Event)
            {
                Event eventEntity = (Event)entity;

                switch (eventEntity.Type)
                {
                    // The battery is removed from the level first and then remembered in Battery,
                    // with the flag set for the win check.
                    case EVENT_ID.BATTERY:
                        Level.removeEvent(eventEntity);
                        this.collidedWithBattery = true;
                        this.Battery = eventEntity;
                        return;

                    case EVENT_ID.CRYSTAL:
                        // The crystal's points popup appears at the player's position, because the
                        // parameterless AddCrystal passes the player's position to addScore.
                        AddCrystal();
						Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BEETLE_HELMET:
                        // Picking up a helmet always gives 1000 points. SwitchType then changes
                        // form, or only plays the crystal sound when the player already has this
                        // form.
                        addScore(1000, this.Position);
                        SwitchType(BEETLE);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.GRASSHOPPER_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(GRASSHOPPER);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BUTTERFLY_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BUTTERFLY);
                        Level.removeEvent(eventEntity);
                        return;

                    // The star from a form change overlaps the player, so it returns here without
                    // blocking.
                    case EVENT_ID.TRANSITION_STAR:
                        return;

                    // For air enemies these values are for mobs in between tiles,
                    // values in mob hitTop are for those on top of tiles
                    case EVENT_ID.FLY:
                        // A dash into a fly gives the same bounce as a stomp. Vertical speed is
                        // zeroed, both jump timers restart and jumpSpeed is subtracted, and
                        // forceJump makes HandleInput keep adding impulse until the forced timer
                        // completes. The 2 px lift moves the player off the contact point.
                        if (dashing)
                        {
                            canJump = true;
                            wasJumping = false;
                            velocity.Y = 0;
                            resetTimer(FORCED_JUMP_TIMER_NAME);
                            resetTimer(JUMP_TIMER_NAME);
                            velocity.Y -= jumpSpeed;
                            // forceJump makes HandleInput take its forced branch as if jump were
                            // held, even with no button down.
                            forceJump = true;

                            // fix Y
                            position = new Vector2(position.X, position.Y - 2);
                            // play jump sound
                            ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                        }
                        else
                            ProcessDamage(eventEntity);
                        break;

                    // The same dash bounce as for the fly; without a dash the ladybug damages the
                    // player.
                    case EVENT_ID.LADYBUG:
                        if (dashing)
                        {
                            canJump = true;
                            wasJumping = false;
                            velocity.Y = 0;
                            resetTimer(FORCED_JUMP_TIMER_NAME);
                            resetTimer(JUMP_TIMER_NAME);
                            velocity.Y -= jumpSpeed;
                            forceJump = true;

                            // fix Y
                            position = new Vector2(position.X, position.Y - 2);
                            // play jump sound
                            ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                        }
                        else
                            ProcessDamage(eventEntity);
                        break;

                    // The same dash bounce again; the squashed enemy still damages a player who is
                    // not dashing.
                    case EVENT_ID.GOOMBA_SQUASHED:
                        if (dashing)
                        {
                            canJump = true;
                            wasJumping = false;
                            velocity.Y = 0;
                            resetTimer(FORCED_JUMP_TIMER_NAME);
                            resetTimer(JUMP_TIMER_NAME);
                            velocity.Y -= jumpSpeed;
                            forceJump = true;

                            // fix Y
                            position = new Vector2(position.X, position.Y - 2);

                            // play jump sound
                            ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                        }
                        else
                            ProcessDamage(eventEntity);
                        break;

                    // A dash turns the roly-poly to face left, the direction the player is moving
                    // in, and deals no damage.
                    case EVENT_ID.ROLY_POLY:
                        if (dashing)
                            eventEntity.Facing = Facing.left;
                        else
                            ProcessDamage(eventEntity);
                        break;

                    // A rolled-up roly-poly hurts only when it faces right, toward the player's
                    // left side; one facing left is harmless unless the player dashes into it,
                    // which turns it left.
                    case EVENT_ID.ROLY_POLY_ROLLED_UP:
                        if (dashing)
                            eventEntity.Facing = Facing.left;
                        else
                            if(eventEntity.Facing == Facing.right)
                                ProcessDamage(eventEntity);
                        break;
                }
            }
            else if (entity.Type == EVENT_ID.BREAKABLE_BRICK)
            {
                // A dash breaks a solid brick from the side: it becomes passable and blank, debris
                // spawns and 50 points are awarded. The return skips blocking. Without a dash, or
                // with a brick that is already passable, the code falls through to the blocking
                // check below.
                if (dashing && entity.CollisionType == BugGame.Collision.CollisionType.Impassable)
                {
                    entity.CollisionType = BugGame.Collision.CollisionType.Passable;
                    entity.SwitchAnimation(OBJECT_ID.BLANK);
                    spawnBricks(entity.Position);

                    upPlayerPoints(50);
                    return;
                }
            }
            else if (entity.Type == EVENT_ID.VINES_UP || entity.Type == EVENT_ID.VINES_DOWN)
            {
                // Vines damage on contact; whether they also block depends on their collision type
                // in the check below.
                ProcessDamage(entity);
            }

            // Passable things (effects, hollow and broken bricks) never block. Solid physics
            // entities always block. Static ones block only while the player moves into them,
            // which stops sticking after turning away.
            if (entity.CollisionType != BugGame.Collision.CollisionType.Impassable)
            {
                return;
            }
            if (entity is BugGame.Physics.PhysicsEntity)
            {
                base.hitLeft(entity);
            }
            else
            {
                if (velocity.X < 0)
                {
                    base.hitLeft(entity);
                }
            }
        }

        /// <summary>
        /// Runs when the player's head meets an entity. Pickups behave as on the sides, and every
        /// enemy type here damages with no dash exception. Bricks react by form, and item blocks
        /// turn and release their item one tile above. Any contact that does not return early ends
        /// with the jump timer forced complete, so a held jump stops adding lift.
        /// </summary>
        public override void hitTop(BugGame.Collision.Entity entity)
        {
            if (entity is Event)
            {
                Event eventEntity = (Event)entity;

                switch (eventEntity.Type)
                {
                    case EVENT_ID.BATTERY:
                        Level.removeEvent(eventEntity);
                        this.collidedWithBattery = true;
                        this.Battery = eventEntity;
                        return;

                    case EVENT_ID.CRYSTAL:
                        AddCrystal();
						Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BEETLE_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BEETLE);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.GRASSHOPPER_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(GRASSHOPPER);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BUTTERFLY_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BUTTERFLY);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.TRANSITION_STAR:
                        return;

                    // For ground enemies in between tiles 
                    case EVENT_ID.FLY:
                    case EVENT_ID.LADYBUG:
                    case EVENT_ID.GOOMBA_SQUASHED:
                    case EVENT_ID.ROLY_POLY:
                    case EVENT_ID.ROLY_POLY_ROLLED_UP:
                        // ProcessDamage's falling-and-airborne check still applies, so only a
                        // rising or grounded player is hurt by an enemy above.
                        ProcessDamage(eventEntity);
                        break;
                }
            }
            // Make player bounce off bricks when coin block is broken
            else if (entity.Type == OBJECT_ID.BREAKABLE_BRICK)
            {
                // If player is normal player, then he will bump
                if (type == NORMAL)
                {
                    // A normal-form player only bumps the brick, and only when it has no Path; the
                    // brick survives.
                    if (entity.Path == null)
                    {
                        BugGame.Collision.Entity.SetToBounce(entity);
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("wallbump_shortened", 1);
                    }
                }
                else
                {
                    // If broken bricks are already in process of destruction, do not check for them
                    if (entity.DestroyInBounce)
                    {
                        // A brick already marked to break becomes passable. The return skips
                        // base.hitTop and the jump-timer cutoff below, so the player keeps rising
                        // through it.
                        entity.CollisionType = BugGame.Collision.CollisionType.Passable;
                        return;
                    }
                    // If not, then destruct bricks
                    else if (type == BEETLE || type == GRASSHOPPER || type == BUTTERFLY)
                    {
                        // A helmet-form player breaks the brick: it bounces, is marked so later
                        // contacts pass through, goes blank, spawns debris and gives 50 points.
                        BugGame.Collision.Entity.SetToBounce(entity);
                        entity.DestroyInBounce = true;
                        entity.SwitchAnimation(OBJECT_ID.BLANK);
                        spawnBricks(entity.Position);

                        upPlayerPoints(50);
                    }
                }
            }
            // Make player bounce off turning blocks (until they turn to bricks)
            else if (entity.Type == BREAKABLE_BRICK_CRYSTAL || entity.Type == OBJECT_ID.INVISIBLE_BLOCK)
            {
                // Play sounds and make the item pop into existence via the turned block
                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1);
                // The block becomes a turning block and a crystal spawns one tile (TileSizeY)
                // above it.
                changeEntityAndSpawn(entity, OBJECT_ID.TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - BugGame.Common.Global.TileSizeY),
                    EVENT_ID.CRYSTAL);
                // Holding the last frame without looping leaves the turned block showing its final
                // frame instead of cycling back.
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                BugGame.Collision.Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_BEETLE_HELMET)
            {
                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1);
                changeEntityAndSpawn(entity, OBJECT_ID.TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - BugGame.Common.Global.TileSizeY),
                    EVENT_ID.BEETLE_HELMET);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                BugGame.Collision.Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_GRASSHOPPER_HELMET)
            {
                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1);
                changeEntityAndSpawn(entity, OBJECT_ID.TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - BugGame.Common.Global.TileSizeY),
                    EVENT_ID.GRASSHOPPER_HELMET);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                BugGame.Collision.Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_BUTTERFLY_HELMET)
            {
                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1);
                changeEntityAndSpawn(entity, OBJECT_ID.TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - BugGame.Common.Global.TileSizeY),
                    EVENT_ID.BUTTERFLY_HELMET);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                BugGame.Collision.Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_MULTICRYSTAL)
            {
                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1);
                changeEntityAndSpawn(entity, OBJECT_ID.TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - BugGame.Common.Global.TileSizeY),
                    EVENT_ID.CRYSTAL);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                BugGame.Collision.Entity.SetToBounce(entity);
            }
            // vines are mistakenly made top to avoid other ignoring the player from above collisions
            else if (entity.Type == EVENT_ID.VINES_UP || entity.Type == EVENT_ID.VINES_DOWN)
            {
                ProcessDamage(entity);
            }

            // Upward motion is stopped through the base only while rising; a player moving down
            // keeps its velocity here.
            if (this.velocity.Y < 0)
            {
                // this check is here for split seconds collisions with the bricks in grasshopper mode
                // that will stop grasshopper motion and make it seem as if the bricks are bugged
                if (entity.Type == OBJECT_ID.BREAKABLE_BRICK && type == GRASSHOPPER)
                {
                }
                else
                {
                    base.hitTop(entity);
                }
            }
            // Also runs after a grasshopper brick contact, so even when the head passes the brick
            // the held jump stops adding lift.
            Timers[JUMP_TIMER_NAME].ForceComplete();
        }

        /// <summary>
        /// Runs when the player's feet meet an entity. Pickups return as on the other sides.
        /// Passable events count as ground only when landed on from above. Landing on an enemy
        /// launches the player with jumpSpeed, while any other event sets forceJump so HandleInput
        /// supplies the lift over the next calls.
        /// </summary>
        public override void hitBottom(BugGame.Collision.Entity entity)
        {

            if (entity is Event)
            {
                Event eventEntity = (Event)entity;

                switch (eventEntity.Type)
                {
                    case EVENT_ID.BATTERY:
                        Level.removeEvent(eventEntity);
                        this.collidedWithBattery = true;
                        this.Battery = eventEntity;
                        return;

                    case EVENT_ID.CRYSTAL:
                        AddCrystal();
						Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BEETLE_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BEETLE);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.GRASSHOPPER_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(GRASSHOPPER);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BUTTERFLY_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BUTTERFLY);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.TRANSITION_STAR:
                        return;
                }
            }
            else if (entity.Type == OBJECT_ID.VINES_UP || entity.Type == OBJECT_ID.VINES_DOWN)
            {
                // Vines damage from below as well; the code then goes on to treat them as ground.
                ProcessDamage(entity);
            }
			else if (entity.Type == "92")
			{
				// An entity of this type spawns a splash one tile above its position and returns
				// before any landing logic, so it never grounds the player.
				Level.spawnEvent(new Vector2(entity.Position.X, entity.Position.Y - BugGame.Common.Global.TileSizeY),
					EVENT_ID.WATER_SPLASH);
				return;
			}

			// A passable event is ground only when landed on from above; one that appeared
			// overlapping the player (a trail, a pop-up) is not.
			if (entity is Event && entity.CollisionType != BugGame.Collision.CollisionType.Impassable && previousBottom > entity.HitboxWorld().Top)
			{
				return;
			}

			// Resetting both timers on each accepted landing gives the next bounce its full forced
			// window and gives a butterfly a fresh hover time; the hover timer is reset only here.
			resetTimer(FORCED_JUMP_TIMER_NAME);
			resetTimer(HOVER_TIMER_NAME);

			// base.hitBottom runs only when falling or still. A rising player that touches
			// something below keeps its momentum, but still gets canJump back further down.
			if (this.velocity.Y >= 0)
			{
				base.hitBottom(entity);
				if (entity is Event)
				{
					Event eventEntity = (Event)entity;
					switch (eventEntity.Type)
					{
						// Landing on an enemy launches the player at once by jumpSpeed, and
						// forceJump adds more impulse through HandleInput until the forced timer
						// finishes.
						case EVENT_ID.LADYBUG:
						case EVENT_ID.GOOMBA_SQUASHED:
						case EVENT_ID.ROLY_POLY:
						case EVENT_ID.ROLY_POLY_ROLLED_UP:
						case EVENT_ID.ROLY_POLY_STOPPED:
							velocity.Y = 0;
							resetTimer(JUMP_TIMER_NAME);
							velocity.Y -= jumpSpeed;
							forceJump = true;

							position = new Vector2(position.X, position.Y - 2);
							
							// play jump sound
							ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
							break;
						// Other events give no immediate impulse. forceJump still makes
						// HandleInput subtract jumpSpeed on each call until the forced timer
						// completes, so these events also launch the player.
						default:
							velocity.Y = 0;
							resetTimer(JUMP_TIMER_NAME);
							forceJump = true;
							position = new Vector2(position.X, position.Y - 2);
							break;
					}
				}
			}

            // Any accepted bottom contact re-enables jumping.
            canJump = true;
            wasJumping = false;
            // Standing on ground or bricks cancels a pending forced jump; standing on an event
            // leaves it in place.
            if (!(entity is Event))
            {
                forceJump = false;
            }
        }

        /// <summary>
        /// Mirror of hitLeft for the right side. A dash turns roly-polies to face right, a
        /// rolled-up one hurts only when facing left, and a non-physics obstacle blocks only while
        /// velocity.X is positive.
        /// </summary>
        public override void hitRight(BugGame.Collision.Entity entity)
        {
            if (entity is Event)
            {
                Event eventEntity = (Event)entity;

                switch (eventEntity.Type)
                {
                    case EVENT_ID.BATTERY:
                        Level.removeEvent(eventEntity);
                        this.collidedWithBattery = true;
                        this.Battery = eventEntity;
                        return;

                    case EVENT_ID.CRYSTAL:
                        AddCrystal();
						Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BEETLE_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BEETLE);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.GRASSHOPPER_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(GRASSHOPPER);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.BUTTERFLY_HELMET:
                        addScore(1000, this.Position);
                        SwitchType(BUTTERFLY);
                        Level.removeEvent(eventEntity);
                        return;

                    case EVENT_ID.TRANSITION_STAR:
                        return;

                    // For enemies in between tiles
                    case EVENT_ID.FLY:
                        // The same dash bounce as in hitLeft; only the order of the two timer
                        // resets differs, which does not change the result.
                        if (dashing)
                        {
                            canJump = true;
                            wasJumping = false;
                            velocity.Y = 0;
                            resetTimer(JUMP_TIMER_NAME);
                            resetTimer(FORCED_JUMP_TIMER_NAME);
                            velocity.Y -= jumpSpeed;
                            forceJump = true;

                            position = new Vector2(position.X, position.Y - 2);
                            // play jump sound
                            ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                        }
                        else
                            ProcessDamage(eventEntity);
                        break;

                    case EVENT_ID.LADYBUG:
                        if (dashing)
                        {
                            canJump = true;
                            wasJumping = false;
                            velocity.Y = 0;
                            resetTimer(JUMP_TIMER_NAME);
                            resetTimer(FORCED_JUMP_TIMER_NAME);
                            velocity.Y -= jumpSpeed;
                            forceJump = true;

                            position = new Vector2(position.X, position.Y - 2);
                            // play jump sound
                            ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                        }
                        else
                            ProcessDamage(eventEntity);
                        break;

                    case EVENT_ID.GOOMBA_SQUASHED:
                        if (dashing)
                        {
                            canJump = true;
                            wasJumping = false;
                            velocity.Y = 0;
                            resetTimer(JUMP_TIMER_NAME);
                            resetTimer(FORCED_JUMP_TIMER_NAME);
                            velocity.Y -= jumpSpeed;
                            forceJump = true;

                            position = new Vector2(position.X, position.Y - 2);
                            // play jump sound
                            ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                        }
                        else
                            ProcessDamage(eventEntity);
                        break;

                    // A dash turns the roly-poly right, the way the player is moving, instead of
                    // hurting the player.
                    case EVENT_ID.ROLY_POLY:
                        if (dashing)
                            eventEntity.Facing = Facing.right;
                        else
                            ProcessDamage(eventEntity);
                        break;

                    // A rolled-up roly-poly facing left is moving toward the player's right side
                    // and is the only case that hurts here.
                    case EVENT_ID.ROLY_POLY_ROLLED_UP:
                        if (dashing)
                            eventEntity.Facing = Facing.right;
                        else
                            if(eventEntity.Facing == Facing.left)
                                ProcessDamage(eventEntity);
                        break;
                }
            }
            else if (entity.Type == EVENT_ID.BREAKABLE_BRICK)
            {
                // A side dash breaks a solid brick exactly as in hitLeft and returns before
                // blocking.
                if (dashing && entity.CollisionType == BugGame.Collision.CollisionType.Impassable)
                {
                    entity.CollisionType = BugGame.Collision.CollisionType.Passable;
                    entity.SwitchAnimation(OBJECT_ID.BLANK);
                    spawnBricks(entity.Position);

                    upPlayerPoints(50);
                    return;
                }
            }
            else if (entity.Type == EVENT_ID.VINES_UP || entity.Type == EVENT_ID.VINES_DOWN)
            {
                ProcessDamage(entity);
            }

            // Passable things (effects, hollow and broken bricks) never block.
            if (entity.CollisionType != BugGame.Collision.CollisionType.Impassable)
            {
                return;
            }
            // Moving physics entities always block. A static one blocks only while the player
            // moves into it, so the player does not stick after turning away.
            if (entity is BugGame.Physics.PhysicsEntity)
            {
                base.hitRight(entity);
            }
            else
            {
                if (velocity.X > 0)
                {
                    base.hitRight(entity);
                }
            }
        }
        #endregion

        #region Switching
        /// <summary>
        /// The damage path: it changes form without Activate, sound, transition star or a hitbox
        /// rectangle reset, and drops the lost helmet for the previous form. Only a switch to
        /// NORMAL moves the player and changes the offset; any other target changes the type and
        /// tuning only.
        /// </summary>
        public void SwitchTypeNoAnimation(String typeOfPlayer)
        {
            String previousType = type;
            type = typeOfPlayer;
            switch (type) 
            {
                case NORMAL: 
                    hitboxOffset = new Vector2(2, 3);
                    // A 27 px downward shift paired with the offset dropping from (2,27) to (2,3).
                    // SwitchType moves the player up by the same 27 px when a helmet is put on
                    // from normal form.
                    position = new Vector2(position.X, position.Y + 27);
                    health = 1;
                    break;
            }
            // The lost helmet spawns at the player's position for the form being left. A previous
            // type of NORMAL or one that is not listed spawns nothing.
            switch (previousType) 
            {
                case BUTTERFLY:
                    Level.spawnEvent(position, EVENT_ID.BUTTERFLY_HELMET_LOST);
                    break;
                case BEETLE:
                    Level.spawnEvent(position, EVENT_ID.BEETLE_HELMET_LOST);
                    break;
                case GRASSHOPPER:
                    Level.spawnEvent(position, EVENT_ID.GRASSHOPPER_HELMET_LOST);
                    break;
            }
            // ProcessType runs last, so its health and tuning values replace anything set above.
            ProcessType(type);
        }

        /// <summary>
        /// The pickup path. A new form hides the player, re-runs Activate, sets the hitbox and
        /// health for the form and spawns a transition star. The same form only plays the crystal
        /// sound. In both cases ProcessType reloads the tuning.
        /// </summary>
        public void SwitchType(String typeOfPlayer)
        {
            String previousType = type;
            if (type != typeOfPlayer)
            {
                // Only hidden briefly: Activate ends invincibility, so the next Update's else
                // branch makes the player visible again.
                Visible = false;
                // Activate receives the requested form. The switch below reads the type field as
                // Activate left it.
                this.Activate(position, typeOfPlayer, Level, facing);
                switch (type)
                {
                    case NORMAL:
                        hitbox = new Rectangle(0, 0, 18, 20);
                        hitboxOffset = new Vector2(2, 3);
                        position = new Vector2(position.X, position.Y + 27);
                        health = 1;
                        break;
                    case BEETLE:
                        ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("powerup");
                        hitbox = new Rectangle(0, 0, 18, 20);
                        hitboxOffset = new Vector2(2, 3 + 24);
                        // The 27 px lift applies only when coming from normal form. A move between
                        // helmet forms keeps the position, since all three use the same (2,27)
                        // offset.
                        if (previousType == NORMAL)
                            position = new Vector2(position.X, position.Y - 27);
                        health = 2;
                        break;
                    case GRASSHOPPER:
                        ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("powerup");
                        hitbox = new Rectangle(0, 0, 18, 20);
                        hitboxOffset = new Vector2(2, 3 + 24);
						if (previousType == NORMAL)
							position = new Vector2(position.X, position.Y - 27);
                        health = 2;
                        break;
                    case BUTTERFLY:
                        ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("powerup");
                        hitbox = new Rectangle(0, 0, 18, 20); //plus wings 
                        hitboxOffset = new Vector2(2, 3 + 24);
                        if (previousType == NORMAL)
                            position = new Vector2(position.X, position.Y - 27);
                        health = 2;
                        break;
                }
                // The star appears one tile left of and one tile above the hitbox's top-left
                // corner; hitLeft, hitTop, hitRight and hitBottom ignore it.
                Level.spawnEvent(new Vector2(HitboxWorld().X - Common.Global.TileSizeX, HitboxWorld().Y - Common.Global.TileSizeY), EVENT_ID.TRANSITION_STAR);
            }
            else
            {
                // The same form gives no state change beyond ProcessType below, which puts health
                // back to 2 for a helmet form.
                ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("crystal");
            }
            ProcessType(type);
        }

        /// <summary>
        /// Uses the same values as SwitchType: the helmet forms' offset (2,27) equals the (2,3+24)
        /// written there. A type that is not listed keeps its current hitbox.
        /// </summary>
        private void UpdateHitboxWithType()
        {
            switch (type)
            {
                case NORMAL:
                    hitbox = new Rectangle(0, 0, 18, 20);
                    hitboxOffset = new Vector2(2, 3);
                    break;
                case BEETLE:
                    hitbox = new Rectangle(0, 0, 18, 20);
                    hitboxOffset = new Vector2(2, 27);
                    break;
                case GRASSHOPPER:
                    hitbox = new Rectangle(0, 0, 18, 20);
                    hitboxOffset = new Vector2(2, 27);
                    break;
                case BUTTERFLY:
                    hitbox = new Rectangle(0, 0, 18, 20); //plus wings 
                    hitboxOffset = new Vector2(2, 27);
                    break;
            }
        }
        #endregion

        #region Point system, adjusting by hand

        /// <summary>
        /// Clears the battery flag but leaves the Battery reference in place.
        /// </summary>
        public override void SoftReset()
        {
            base.SoftReset();
            collidedWithBattery = false;
        }

        /// <summary>
        /// Runs once per frame. It checks for falling out of the level, updates stun, dash and
        /// invincibility, then hover. It then chooses an animation from the horizontal motion, and
        /// finally replaces it with the jumping animation whenever the player is airborne or
        /// hovering.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Update Butterfly Wings animation
            butterflyWings.Update(gameTime);

            // The wings copy the player's flip every frame so they mirror with the body.
            butterflyWings.SpriteEffectsRef = this.spriteEffects;

            // With Level.Height 15 and TileSizeY 32 the limit is 480, so a hitbox top of 481 means
            // the player has fallen out of the level and health becomes 0.
            if (HitboxWorld().Top > Level.Height * Common.Global.TileSizeY)
            {
                health = 0;
            }

            // With a running maximum of 300, a speed of 250 gives 0.83 and counts as full speed,
            // while exactly 240 gives 0.8 and does not.
            runningFullSpeed = System.Math.Abs(Velocity.X) / Common.Global.maxVelocityXRunning > 0.8f;

            // Check for dash stun
            if (stunned)
            {
                // StopDashing runs on every stunned frame, so a dash cannot resume until the
                // no-dash timer completes and clears the stun.
                StopDashing();
                updateTimer(NO_DASH_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                if (isTimerDone(NO_DASH_TIMER_NAME))
                {
                    stunned = false;
                    resetTimer(NO_DASH_TIMER_NAME);
                }
            } // Check for dash
            else if (dashing)
            {
                // Timing out stuns the player. Releasing the button first goes through HandleInput
                // instead, which resets the timer without a stun.
                updateTimer(DASH_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                if (isTimerDone(DASH_TIMER_NAME))
                {
                    resetTimer(DASH_TIMER_NAME);
                    stunned = true;
                    // Stop dashing
                    StopDashing();
                }
                else
                {
                    // The limit and the velocity are both forced to the running maximum each
                    // dashing frame, sign-flipped when facing left, so the dash ignores drag and
                    // walking input.
                    maxVelocity.X = Common.Global.maxVelocityXRunning;
                    velocity.X = Common.Global.maxVelocityXRunning;
                    if (this.Facing == Facing.left)
                    {
                        velocity.X *= -1;
                    }
                }
            }

            // During invincibility the player flashes every frame; once the timer is done, colour
            // and visibility are forced back to normal every frame.
            if (!isTimerDone(HIT_INVINCIBLE_TIMER))
            {
                updateTimer(HIT_INVINCIBLE_TIMER, gameTime.ElapsedGameTime.Milliseconds);
                Flash();
            }
            else
            {
                this.color = Color.White;
                this.Visible = true;
            }

            // Only a butterfly can keep hovering.
            switch(type)
            {
                case NORMAL:
                case GRASSHOPPER:
                case BEETLE:
                    hovering = false;
                    break;
            }

            // Outside a hover, normal gravity is restored each frame, and the butterfly's wings
            // show their stopped animation.
            if (!hovering)
            {
                acceleration.Y = BugGame.Common.Global.accelerationY;
                if (type == BUTTERFLY)
                {
                    butterflyWings.SwitchAnimation("ButterflyWingsStopped");
                }
            }
            else
            {
                if (type == BUTTERFLY)
                {
                    butterflyWings.SwitchAnimation("ButterflyWings");

                    updateTimer(STARS_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if (isTimerDone(STARS_TIMER_NAME))
                    {
                        // The star spawns 4 px behind the hitbox's left edge, relative to the
                        // facing, and 12 px below its top. It spins one way when facing left and
                        // the other way when facing right.
                        int offset = 0;
                        if (this.facing == Facing.left)
                        {
                            offset = 4;
                        }
                        else
                        {
                            offset = -4;
                        }

                        resetTimer(STARS_TIMER_NAME);
                        Event star = Level.spawnEvent(new Vector2(HitboxWorld().X + offset, HitboxWorld().Y + 12), EVENT_ID.STAR, this.SpriteEffectsRef);
                        star.Facing = this.facing;
                        if (this.facing == Facing.left)
                        {
                            star.RotateAmount = 0.3f;
                        }
                        else
                        {
                            star.RotateAmount = -0.3f;
                        }

                    }
                }

                // The hover lasts until this timer is done. Since only hitBottom resets it, each
                // airborne stretch gets a single hover budget.
                updateTimer(HOVER_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                if (isTimerDone(HOVER_TIMER_NAME))
                {
                    hovering = false;
                    acceleration.Y = BugGame.Common.Global.accelerationY;
                }
                else
                {
                    // hold the player in place while hovering
                    acceleration.Y = 0;
                    // Zero gravity and zero vertical speed hold the butterfly at its current
                    // height.
                    velocity.Y = 0;
                }
            }

            // Standing when horizontally still, walking, running or dashing when moving the way it
            // faces, and skidding when moving against its facing.
            if (velocity.X == 0)
            {
                switch (type)
                {
                    case NORMAL:
                        SwitchAnimation(STANDING_NORMAL);
                        break;
                    case BEETLE:
                        SwitchAnimation(STANDING_BEETLE);
                        break;
                    case BUTTERFLY:
                        SwitchAnimation(STANDING_BUTTERFLY);
                        break;
                    case GRASSHOPPER:
                        SwitchAnimation(STANDING_GRASSHOPPER);
                        break;
                }
            }
            // check if cat is moving in the direction it is facing
            else if((facing == Facing.left && velocity.X < 0) || (facing == Facing.right && velocity.X > 0))
            {
                // The low beetle run is used for any dash. HandleInput lets only the beetle form
                // start one.
                if(dashing)
                {
                    SwitchAnimation(RUNNING_BEETLE_LOW);
                    updateTimer(WHITE_BEETLE_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if(isTimerDone(WHITE_BEETLE_TIMER_NAME))
                    {
                        // A 14 px offset puts the white dash trail behind the player: to the right
                        // when facing left, to the left when facing right.
                        int offset = 0;
                        if (this.facing == Facing.left)
                        {
                            offset = 14;
                        }
                        else
                        {
                            offset = -14;
                        }

                        resetTimer(WHITE_BEETLE_TIMER_NAME);
                        Event whiteDash = Level.spawnEvent(new Vector2(HitboxWorld().X + offset, HitboxWorld().Y - 4), RUNNING_BEETLE_LOW_WHITE, this.SpriteEffectsRef);
                        whiteDash.Facing = this.facing;
                    }
                }
                else if(!isRunning)
                {
                    // Which animation to use depends on isRunning as HandleInput last set it, not
                    // on the actual speed.
                    switch (type)
                    {
                        case NORMAL:
                            SwitchAnimation(WALKING_NORMAL);
                            break;
                        case BEETLE:
                            SwitchAnimation(WALKING_BEETLE);
                            break;
                        case BUTTERFLY:
                            SwitchAnimation(WALKING_BUTTERFLY);
                            break;
                        case GRASSHOPPER:
                            SwitchAnimation(WALKING_GRASSHOPPER);
                            break;
                    }
                }
                else
                {
                    switch (type)
                    {
                        case NORMAL:
                            SwitchAnimation(RUNNING_NORMAL);
                            break;
                        case BEETLE:
                            SwitchAnimation(RUNNING_BEETLE);
                            break;
                        case BUTTERFLY:
                            SwitchAnimation(RUNNING_BUTTERFLY);
                            break;
                        case GRASSHOPPER:
                            SwitchAnimation(RUNNING_GRASSHOPPER);
                            break;
                    }
                }
            }
            else
            {
                // Moving against the facing direction means the player is skidding after a turn.
                switch (type)
                {
                    case NORMAL:
                        SwitchAnimation(SKIDDING_NORMAL);
                        break;
                    case BEETLE:
                        SwitchAnimation(SKIDDING_BEETLE);
                        break;
                    case BUTTERFLY:
                        SwitchAnimation(SKIDDING_BUTTERFLY);
                        break;
                    case GRASSHOPPER:
                        SwitchAnimation(SKIDDING_GRASSHOPPER);
                        break;
                }

                // Leaves spawn only while skidding on the ground, behind the hitbox centre and 10
                // px above it, on layer 0.
                if(isOnSomething)
                {
                    updateTimer(LEAF_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if (isTimerDone(LEAF_TIMER_NAME))
                    {
                        int offset = 0;
                        if (this.facing == Facing.left)
                        {
                            offset = 14;
                        }
                        else
                        {
                            offset = -14;
                        }
                        
                        resetTimer(LEAF_TIMER_NAME);
                        Event leaf = Level.spawnEvent(new Vector2(HitboxWorld().Center.X + offset, HitboxWorld().Center.Y - 10), EVENT_ID.LEAF, this.SpriteEffectsRef);
                        leaf.Facing = this.facing;
                        leaf.Layer = 0.0f;
                    }
                }
            }

            // Switch animations if jumping for appropriate mode
            if(!isOnSomething || hovering)
            {
                switch (type)
                {
                    case NORMAL:
                        SwitchAnimation(JUMPING_NORMAL);
                        break;
                    case BEETLE:
                        SwitchAnimation(JUMPING_BEETLE);
                        break;
                    case BUTTERFLY:
                        SwitchAnimation(JUMPING_BUTTERFLY);
                        break;
                    case GRASSHOPPER:
                        SwitchAnimation(JUMPING_GRASSHOPPER);
                        break;
                }

                // The white grasshopper trail spawns only while rising, at the hitbox corner 4 px
                // up.
                if(type == GRASSHOPPER && velocity.Y < 0)
                {
                    updateTimer(WHITE_GRASSHOPPER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if (isTimerDone(WHITE_GRASSHOPPER_NAME))
                    {
                        resetTimer(WHITE_GRASSHOPPER_NAME);
                        Event whiteGrasshopper = Level.spawnEvent(new Vector2(HitboxWorld().X, HitboxWorld().Y - 4), GRASSHOPPER_WHITE, this.SpriteEffectsRef);
                        whiteGrasshopper.Facing = this.facing;
                    }
                }
            }           
        }

        /// <summary>
        /// Restores the vertical limits but not maxVelocity.X; HandleInput's run or walk branch
        /// resets that on its next call. A grasshopper loses its 1.5x cap until then.
        /// </summary>
        private void StopDashing()
        {
            dashing = false;
            // Writes the base vertical cap even for a grasshopper.
            maxVelocity.Y = Common.Global.maxVelocityY;
            acceleration.Y = Common.Global.accelerationY;
        }

        /// <summary>
        /// Each call toggles both visibility and the white/red tint, so the flashing runs at one
        /// change per frame while Update calls it.
        /// </summary>
        private void Flash()
        {
            this.Visible = !(this.Visible);
            if (this.color == Color.White)
            {
                this.color = Color.Red;
            }
            else
            {
                this.color = Color.White;
            }     
        }

        /// <summary>
        /// The wings are drawn after the body, and only for a butterfly, on a layer set just above
        /// the player's in Activate.
        /// </summary>
        public override void Draw(SpriteBatch drawer)
        {
            base.Draw(drawer);
            
            if (type == BUTTERFLY)
            {
                butterflyWings.Draw(drawer);
            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Runs once per frame with the current input. The order is talking, dash start and stop,
        /// run tuning, the warp flag, gravity by speed band, jump or hover, and finally walking,
        /// which a dash skips. Later steps can override limits set by earlier ones.
        /// </summary>
        public void HandleInput(ScreenManagerGroup.InputState input, PlayerIndex playerIndex)
        {
            GamePadState gamePadState = input.CurrentGamePadStates[(int) playerIndex];

            //
            // Check for talking
            //
            if (talking)
            {
                // The press is not consumed here. An A press that ends a conversation is also seen
                // as held by the jump check below.
                if (input.IsNewButtonPress(Buttons.A, playerIndex) || input.IsNewKeyPress(Keys.Z, playerIndex))
                {
                    // Stop talking
                    talking = false;
                    talkingTo = null;
                }
            }

            //
            // Check for dash
            //

            // Only beetle can dash
            if (!stunned && type == BEETLE && !dashing && isOnSomething)
            {
                // A dash can start only on a new press, in beetle form, while on something and not
                // stunned.
                if (input.IsNewButtonPress(Buttons.X, playerIndex) || input.IsNewKeyPress(Keys.F, playerIndex))
                {
                    dashing = true;
                }
            }

            if (dashing)
            {
                // Letting go of X and F ends the dash early and resets its timer. No stun follows,
                // since stunned is set only when the timer runs out.
                if (!input.IsButtonDown(Buttons.X, playerIndex) && !input.IsKeyDown(Keys.F, playerIndex))
                {
                    StopDashing();
                    resetTimer(DASH_TIMER_NAME);
                }
            }
            else
            {
                // Running needs the run input held and either ground contact or a run already
                // under way. A run carries into the air while held, but cannot start in mid-air.
                if ((isOnSomething || isRunning) &&
                    (input.IsButtonDown(Buttons.X, playerIndex) || input.IsKeyDown(Keys.F, playerIndex)))
                {
                    isRunning = true;
                    // SmoothStep with 0.1 moves 2.8% of the gap, and the int cast truncates. With
                    // walkSpeed 10 and runSpeed 60 the result is 10 + 50 * 0.028 = 11.4, so
                    // walkSpeed becomes 11.
                    walkSpeed = (int) MathHelper.SmoothStep(walkSpeed, Common.Global.runSpeed, 0.1f);
                    maxVelocity.X = Common.Global.maxVelocityXRunning;
                    drag.X = Common.Global.dragXRunning;
                    if (type == GRASSHOPPER)
                    {
                        maxVelocity.Y = Common.Global.maxVelocityY * 1.5f;
                    }
                }
                else
                {
                    isRunning = false;
                    walkSpeed = Common.Global.walkSpeed;
                    maxVelocity.X = Common.Global.maxVelocityX;
                    drag.X = Common.Global.dragX;
                    if (type == GRASSHOPPER)
                    {
                        maxVelocity.Y = Common.Global.maxVelocityY * 1.5f;
                    }
                }
            }
            
            //
            // for Warp door travel
            //
            if (lastTilePosition != Level.convertPositionToTilePosition(position))
            {
                canWarp = true;
            }

            // The stored tile is refreshed every call, so the comparison above always sees a
            // single call's movement.
            lastTilePosition = Level.convertPositionToTilePosition(position);

            // Cat has four movement mods: regular ground speed, regular jump, running ground speed, and running jump
            if (System.Math.Abs(velocity.X) <= Common.Global.maxVelocityX)
            {
                // Up to walking speed, gravity is normal, and a falling player's vertical cap goes
                // back to the base value; this replaces the grasshopper's 1.5x cap while it falls.
                acceleration.Y = BugGame.Common.Global.accelerationY;
                if (velocity.Y > 0)
                {
                    maxVelocity.Y = BugGame.Common.Global.maxVelocityY;
                }
            }
            else if (System.Math.Abs(velocity.X) > Common.Global.maxVelocityX &&
                        System.Math.Abs(velocity.X) < Common.Global.maxVelocityXRunning)
            {
                // Between walking and running speed, a falling player may fall 50 faster than the
                // base cap.
                if (velocity.Y > 0)
                {
                    acceleration.Y = BugGame.Common.Global.accelerationY;
                    maxVelocity.Y = Common.Global.maxVelocityY + 50;
                }
            }
            else
            {
                if (velocity.Y > 0)
                {
                    // At running speed or above, a falling player gets 200 more gravity and a cap
                    // 100 higher, so running jumps come down faster. A rising player keeps
                    // whatever gravity and cap it had.
                    acceleration.Y = BugGame.Common.Global.accelerationY + 200;
                    maxVelocity.Y = Common.Global.maxVelocityY + 100;
                }
            }

            // Each call with jump held adds a fixed 16 ms to the jump timer, however long the
            // frame was. A forced jump counts as held even with no button down.
            if (canJump && (input.IsButtonDown(Buttons.A, playerIndex) || input.IsKeyDown(Keys.Space, playerIndex) ||
                        forceJump))
            {
                wasJumping = true;
                updateTimer(JUMP_TIMER_NAME, 16);
                
                // A forced jump adds impulse on every call until the forced timer completes (96
                // ms, about six calls). It then clears forceJump, without checking the jump timer
                // or falling speed.
                if (forceJump)
                {
                    updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                    isOnSomething = false;
                    if (System.Math.Abs(velocity.X) <= BugGame.Common.Global.maxVelocityX)
                    {
                        velocity.Y -= jumpSpeed;
                    }
                    else
                    {
                        velocity.Y -= Common.Global.runningJumpSpeed;
                    }

                    // This clears forceJump after the last forced impulse, so the following calls
                    // fall to the ordinary jump branch.
                    if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                    {
                        resetTimer(FORCED_JUMP_TIMER_NAME);
                        this.forceJump = false;
                    }
                }
                // jump_shortened prevents the jump sound from overlaying itself in cases
                // where a jump event happens which conflicts with the jump key being pressed
                else if (!isTimerDone(JUMP_TIMER_NAME) && velocity.Y <= 0.0f)
                {
                    // A held jump adds impulse only while the jump timer runs and the player is
                    // not falling. The sound plays only on the call that leaves the ground. Above
                    // walking speed the larger runningJumpSpeed is used.
                    if (isOnSomething)
                    {
                        // play jump sound
                        ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("jump_shortened");
                    }
                    isOnSomething = false;
                    if (System.Math.Abs(velocity.X) <= Common.Global.maxVelocityX)
                    {
                        velocity.Y -= jumpSpeed;
                    }
                    else
                    {
                        velocity.Y -= Common.Global.runningJumpSpeed;
                    }  
                }
            }
            // butterfly hover
            else if (type == BUTTERFLY && (!isOnSomething || velocity.Y > 200 || hovering) &&
                        (input.IsButtonDown(Buttons.A, playerIndex) || input.IsKeyDown(Keys.Space, playerIndex) ||
                        forceJump))
            {
                // Reached only when the first branch fails. Since canJump is cleared only by the
                // final else, a butterfly must release jump once after leaving the ground before
                // holding it again starts a hover.
                hovering = true;
            }
            else
            {
                // With no jump input, canJump is cleared, so a new jump needs a landing first. Any
                // hover also ends.
                canJump = false;
                hovering = false;
                // The jump timer resets only when vertical speed is exactly zero, so releasing
                // jump in mid-air does not refill the hold time.
                if (velocity.Y == 0)
                {
                    resetTimer(JUMP_TIMER_NAME);
                }
            }

            // While dashing, Update sets the horizontal speed, so left and right input are
            // ignored.
            if (dashing)
            {
                return;
            }

            // Check if cat is walking left
            if (input.LeftThumbstickX(playerIndex) < -0.4 ||
                        input.IsButtonDown(Buttons.DPadLeft, playerIndex) || input.IsKeyDown(Keys.Left, playerIndex))
            {
                // Left is checked first, so holding both directions moves left. The stick needs to
                // pass 0.4 either way. Turning from rightward motion adds half the walk speed;
                // with walkSpeed 12 that is 6 per call.
                if (velocity.X <= 0.0f)
                    velocity.X -= walkSpeed;
                else
                    velocity.X -= walkSpeed / 2f;
                facing = Facing.left;
            }
            // Check if cat is walking right
            else if (input.LeftThumbstickX(playerIndex) > 0.4 ||
                        input.IsButtonDown(Buttons.DPadRight, playerIndex) || input.IsKeyDown(Keys.Right, playerIndex))
            {
                // Turning from leftward motion adds walkSpeed / 1.5 below walking speed and
                // walkSpeed / 8 above it. With walkSpeed 12 that is 8 or 1.5 per call, so a fast
                // leftward slide turns around slowly.
                if (velocity.X >= 0.0f)
                    velocity.X += walkSpeed;
                else if(System.Math.Abs(velocity.X) < Common.Global.maxVelocityX)
                    velocity.X += walkSpeed / 1.5f;
                else
                    velocity.X += walkSpeed / 8f;
                facing = Facing.right;
            }
        }
        #endregion

        #region Event Creation
        //--------------------
        // Score/Crystal System
        //--------------------
        public void addScore(int scoreIncrease, Vector2 spawnPosition)
        {
            // The score is added for any amount. Only 50, 100 and 1000 have a matching popup
            // event; other amounts are added without one.
            score += scoreIncrease;

            switch (scoreIncrease)
            {
                case 50:
                    Level.spawnEvent(spawnPosition, BugGame.Gameplay.EVENT_ID.SCORE_50);
                    break;
                case 100:
                    Level.spawnEvent(spawnPosition, BugGame.Gameplay.EVENT_ID.SCORE_100);
                    break;
                case 1000:
                    Level.spawnEvent(spawnPosition, BugGame.Gameplay.EVENT_ID.SCORE_1000);
                    break;
            }

            // Rebuilding the padded string here keeps the display in step with every score added
            // through this method.
            scoreString = score.ToString().PadLeft(7, '0');
        }

        /// <summary>
        /// Removes the crystal event from the level before counting it.
        /// </summary>
        internal void AddCrystal(Event target)
        {
            Level.removeEvent(target);
            AddCrystal();
        }

        /// <summary>
        /// Each crystal adds 100 points, and the popup appears at the player's position.
        /// </summary>
        public void AddCrystal()
        {
            crystalCount++;

            crystalCountString = crystalCount.ToString().PadLeft(2, '0');

            // Reaching 100 crystals gives a life and wraps the count: 99 plus one becomes 100,
            // then lives go up by one and the count becomes 0.
            if (crystalCount >= 100)
            {
                lives++;
                livesString = lives.ToString().PadLeft(3, '0');
                crystalCount %= 100;
            }

            addScore(100, position);

            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("crystal");
        }
		
		/// <summary>
		/// The position parameter hides the position field, so here the 100-point popup appears at
		/// the given point rather than at the player.
		/// </summary>
		public void AddCrystal(Vector2 position)
        {
            crystalCount++;

            crystalCountString = crystalCount.ToString().PadLeft(2, '0');

            if (crystalCount >= 100)
            {
                lives++;
                livesString = lives.ToString().PadLeft(3, '0');
                crystalCount %= 100;
            }

            addScore(100, position);

            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("crystal");
        }

        //--------------------
        // Accessors
        //--------------------
        public int Lives
        {
            // Writing Lives does not rebuild LivesString; the string changes only when AddCrystal
            // awards a life, or in Activate.
            get { return lives; }
            set { lives = value; }
        }

        /// <summary>
        /// Writing Score does not rebuild ScoreString; addScore and Activate do.
        /// </summary>
        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public String ScoreString
        {
            get { return scoreString; }
            set { scoreString = value; }
        }

        public int CrystalCount
        {
            get { return crystalCount; }
            set { crystalCount = value; }
        }

        public String CrystalCountString
        {
            get { return crystalCountString; }
            set { crystalCountString = value; }
        }

        public String LivesString
        {
            get { return livesString; }
            set { livesString = value; }
        }

        public int Health {
            get { return health; }
            set { health = value; }
        }
        #endregion
        

        /// <summary>
        /// The setter also moves the butterfly wings. Direct writes to the position field in this
        /// class, such as the 2 px lifts and the 27 px form shifts, bypass it.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }

            set
            {
                base.Position = value;
                // The wings sit 12 px left of the player's X, at the hitbox's top edge, read after
                // the base setter has run.
                butterflyWings.Position = new Vector2(position.X - 12, HitboxWorld().Y);
            }
        }
    }
}
