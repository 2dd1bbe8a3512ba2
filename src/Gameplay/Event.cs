/*
 * Implements enemies, pickups, blocks, brick debris and short-lived effects as one physics entity
 * whose behaviour is chosen by its string type. Activate sets a type's speed caps, drag, hitbox,
 * collision type and any scripted path. Update then runs that type's movement, draw-layer changes
 * and self-removal each frame. The four hit handlers react to collisions, often by changing the
 * type, calling Activate again with a new type, spawning other events through Level or awarding
 * points. The constructors must run first, because they add the named timers that Activate, Update
 * and the hit handlers look up in the inherited Timers dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.Collision;
using BugGame.GraphicsProcessing;
using BugGame.Physics;
using BugGame.Common;
using BugGame.LevelProcessing;
using BugGame.Gameplay.Effects;

namespace BugGame.Gameplay
{
    /// <summary>
    /// A single class covers all event kinds; nearly every method switches on the inherited type
    /// string, so a new kind usually needs cases in Activate, Update and whichever hit handlers
    /// apply.
    /// </summary>
    public class Event : PhysicsEntity, Resettable
    {
        #region Event Fields
        //name of the timer used for internal events
        private const String DEATH_TIMER_NAME = "DeathTimer";
        /// <summary>
        /// Keys into the inherited Timers dictionary. Both constructors add all four, and Activate
        /// reads the wait timer with TryGetValue, so renaming a key means changing both
        /// constructors as well.
        /// </summary>
        private const string WAIT_TIMER_NAME = "WaitTimer";
        private const string MOVE_TIMER_NAME = "MoveTimer";
        private const string CIRCLE_TIMER = "CircleTimer";

        //makes updates when the event is visible
        private bool onScreen;

        //warp location, added to handle the correct warping
        private WarpLocation warpLocation;

        /// <summary>
        /// Start and end tile flags are only stored and exposed through StartTile and EndTile;
        /// SoftReset sets both to false.
        /// </summary>
        private bool startTile;
        private bool endTile;

        /// <summary>
        /// When true, Update calls checkForPits before the physics step so the event turns around
        /// at ledges. Activate sets it to true only for LADYBUG and ROLY_POLY.
        /// </summary>
        private bool wontDropInPits;

        /// <summary>
        /// Holds the type string last passed to Activate; SoftReset clears it.
        /// </summary>
        private string baseAnimation;

        /// <summary>
        /// Spawn position recorded by Activate. Water walkers compare against its Y in Update to
        /// find their resting height.
        /// </summary>
        private Vector2 homePosition;

        /// <summary>
        /// Horizontal push added each update while a LADYBUG_WAITER is jumping. hitBottom sets it
        /// to +35 or -35 toward the player.
        /// </summary>
        private int directionChange;

        //event for checking if entity is in a tunnel
        private int insideTunnel;
        #endregion

        #region Event Constructors
        /// <summary>
        /// Creates an event with all the values specified
        /// </summary>
        /// <param name="position">Position of the event in the game world</param>
        /// <param name="color">Color applied to the event</param>
        /// <param name="texture">Image applied to the event</param>
        /// <param name="rotation">The rotation of the event in radians</param>
        /// <param name="origin">Origin of rotation in pixels. Vector2.zero is the top-left corner of the image.</param>
        /// <param name="scale">Scale of the image</param>
        /// <param name="spriteEffects">SpriteEffects.None, or for horizontal and vertical reflection</param>
        /// <param name="layer">How close to the front to draw. (0 is front, 1 is back)</param>
        /// <param name="currentAnimation">Animation the event starts in</param>
        /// <param name="hitbox">Bounding box of entity (Width and height in pixels)</param>
        /// <param name="hitboxOffset">Offset of the hitbox from the top left corner of the entity</param>
        /// <param name="collisionType">Does the event stop or block movement</param>
        /// <param name="movable">Does the event respond physically when bumped by other entities?</param>
        /// <param name="active">Is the event currently updated and running?</param>
        /// <param name="visible">Can the event be seen?</param>
        /// <param name="velocity">Speed & Direction the entity is currently moving in (Pixels per second)</param>
        /// <param name="acceleration">The change the velocity per second (Pixels per second)</param>
        /// <param name="drag">Slows the entity per second by the x and y values</param>
        /// <param name="maxVelocity">Caps the maximum x and y values of the entity's velocity</param>
        /// <param name="localCollisionHandler">Determines action to take when there is collision</param>
        public Event(Vector2 position, Color color, Texture2D texture, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects, 
            float layer, Animation currentAnimation, Rectangle hitbox, Vector2 hitboxOffset, CollisionType collisionType, bool movable, bool active, bool visible,
            Vector2 velocity, Vector2 acceleration, Vector2 drag, Vector2 maxVelocity, CollisionHandler localCollisionHandler)
            : base(position, color, texture, rotation, origin, scale, spriteEffects, layer, currentAnimation, hitbox, hitboxOffset, collisionType, movable, active, visible,
                    velocity, acceleration, drag, maxVelocity, localCollisionHandler)
        {
            // Creates all four named timers. The wait timer's limit is overwritten by Activate,
            // and the forced-jump timer's limit is set to 200 in several places before use.
            Timers.Add(DEATH_TIMER_NAME, new TimerCustom(500));
            facing = Gameplay.Facing.right;
            Timers.Add(WAIT_TIMER_NAME, new TimerCustom(500));
            Timers.Add(MOVE_TIMER_NAME, new TimerCustom(2000));
            // This constructor gives the circle timer 500, while the texture-only constructor
            // gives it 100. That limit sets how often a rolled-up roly poly leaves a
            // SHRINKING_CIRCLE behind in Update.
            Timers.Add(CIRCLE_TIMER, new TimerCustom(500));
            // Placeholder until Activate stores the real spawn position.
            homePosition = Vector2.Zero;
        }

        /// <summary>
        /// Creates an Event class object with all basic parameters applied.
        /// </summary>
        /// <param name="texture">Texture contatining all event animations</param>
        public Event(Texture2D texture)
            : base(texture)
        {
            // Clears the Event-specific fields, such as warp location, tunnel position and
            // direction change, before the timers are added.
            SoftReset();
            Timers.Add(DEATH_TIMER_NAME, new TimerCustom(500));
            facing = Gameplay.Facing.right;
            Timers.Add(WAIT_TIMER_NAME, new TimerCustom(500));
            Timers.Add(MOVE_TIMER_NAME, new TimerCustom(2000));
            // A circle limit of 100 against elapsed milliseconds in Update means a roly poly
            // rolling at about 60 updates per second spawns a shrinking circle roughly every six
            // frames.
            Timers.Add(CIRCLE_TIMER, new TimerCustom(100));
            homePosition = Vector2.Zero;
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Bottom-side collision handler. It first filters out pickups, runs brick and water
        /// special cases for world entities, and skips the bounce if the other entity was not
        /// moving upward. Only then does it call the base response and the per-type switch.
        /// </summary>
        public override void hitBottom(Entity entity)
        {
            // When another event hits, only its type is filtered. Unfiltered events skip the
            // world-entity branch below and fall straight through to the timer reset and velocity
            // check.
            if (entity is Event)
            {
                Event collidedEvent = (Event)entity;
                // This local shadows the field, so inside this block type means the other event's
                // type. After the block, type again means this event's own type.
                String type = collidedEvent.Type;

                //ignore non world collisions
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    // Collisions with crystals, helmets or the transition star never change this
                    // event's motion.
                    return;
                }
            }
            else if (entity is Player)
            {
                //ignore non world collisions
                String type = this.type;
                // For the player, the filter is on this event's own type, so the player passes
                // through pickups here without triggering the crystal or helmet cases further
                // down.
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }
            }
            else
            {
                // Dead water walkers and rolled-up roly polies touching an entity whose Type is
                // the literal "92" spawn a splash and return. That return skips the bounce and the
                // base response.
                if (type == ROLY_POLY_ROLLED_UP || type == WATER_WALKER_DEAD)
                {
                    //add water splash event if water walker or rolypoly falls into water
                    if (entity.Type == "92")
                    {
                        // The splash is placed one tile above the hit entity, so with TileSizeY of
                        // 32 and an entity at Y 320 it appears at Y 288.
                        Level.spawnEvent(new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), WATER_SPLASH);
                        return;
                    }
                }
                // An entity with a path is treated here as a block in mid-bump, so only moving
                // bricks or turning blocks launch the event standing on them.
                if (entity.Path != null)
                {
                    //add functionality to bounce up breakable bricks
                    if (entity.Type == BREAKABLE_BRICK || entity.Type == TURNING_BLOCK)
                    {
                        // Each knockable type reacts to being bumped from below. Cases not listed
                        // fall through to the shared code after this branch.
                        switch (type)
                        {
                            // A bumped ladybug scores, starts spinning around its centre, becomes
                            // passable and inactive, and is drawn at the front layer while it is
                            // launched upward.
                            case LADYBUG:
                                upPlayerPoints(100);
                                // RotateAmount is applied per frame by the base class, so 0.1
                                // radians gives a full turn in about 63 frames.
                                RotateAmount = 0.1f;
                                origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                                CollisionType = CollisionType.Passable;
                                active = false;
                                layer = 0f;

                                // Resetting the forced-jump timer before setting forceJump gives
                                // the full jump duration that Update counts down.
                                this.resetTimer(FORCED_JUMP_TIMER_NAME);
                                forceJump = true;
                                break;

                            // Re-activating as ROLY_POLY_STOPPED rebuilds its physics settings.
                            // maxVelocity.X is then pinned at zero so it does not creep sideways.
                            case ROLY_POLY:
                                upPlayerPoints(100);
                                Activate(position, ROLY_POLY_STOPPED, Level, facing);
                                maxVelocity.X = 0;
                                break;

                            // Stopped or rolled-up roly polies are only launched upward; their
                            // type stays the same.
                            case ROLY_POLY_STOPPED:
                            case ROLY_POLY_ROLLED_UP:
                                this.resetTimer(FORCED_JUMP_TIMER_NAME);
                                forceJump = true;
                                break;

                            // Same launch as a ladybug, but no points are awarded.
                            case LADYBUG_WAITER:
                                RotateAmount = 0.1f;
                                origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                                CollisionType = CollisionType.Passable;
                                active = false;
                                // Layer 0 draws the knocked-off waiter in front while it falls.
                                layer = 0f;

                                this.resetTimer(FORCED_JUMP_TIMER_NAME);
                                forceJump = true;
                                break;
                        }
                    }
                }
            }
            // Runs for every collision that reaches this point, so any forced jump already under
            // way restarts its timer.
            this.resetTimer(FORCED_JUMP_TIMER_NAME);
            //don't make things bounce if falling into something
            if (entity is PhysicsEntity)
            {
                PhysicsEntity tempEntity = (PhysicsEntity)entity;
                // Positive Y is downward in this code (jumps subtract jumpSpeed). Any other
                // physics entity not moving upward last frame is therefore ignored, so things
                // landing on this event do not push it.
                if (tempEntity.PreviousVelocity.Y >= 0)
                {
                    return;
                }
            }

            // The base class applies the physical bottom-side response before the type-specific
            // reactions below.
            base.hitBottom(entity);
            switch (type)
            {
                // A squashed waiter is removed as soon as it is hit from below.
                case LADYBUG_WAITER_SQUASHED:
                    Level.removeEvent(this);
                    break;
                // Each time a waiter reaches this point its wait timer advances by a fixed 17.
                // With the limit of 100 set in Activate, about six such calls pass it (6 × 17 =
                // 102), after which Update lets the waiter jump.
                case LADYBUG_WAITER:
                    updateTimer(WAIT_TIMER_NAME, 17);
                    forceJump = true;

                    // The sign of directionChange steers the next jump toward the player. A player
                    // to the right gives +35, which Update adds to velocity.X each frame of the
                    // jump.
                    if (Level.Player.Position.X > this.position.X)
                    {
                        directionChange = 35;
                        return;
                    }
                    else
                    {
                        directionChange = -35;
                        return;
                    }
                // Helmets are reached here only from non-player entities, because the player
                // branch above returns for them. A hard landing plays a bump sound.
                case BEETLE_HELMET:
                case GRASSHOPPER_HELMET:
                case BUTTERFLY_HELMET:
                    // With a previous vertical speed of 200 the sound plays and the method
                    // returns. With 100 it does not, and the switch simply ends.
                    if (this.PreviousVelocity.Y > 150)
                    {
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("wallbump_shortened");
                        return;
                    }
                    break;
                // Only non-player entities reach this case, because the player branch above
                // returns for crystals. The crystal freezes, becomes passable, credits the player
                // and starts shrinking.
                case CRYSTAL:
                    maxVelocity = new Vector2(0, 0);
                    movable = false;

                    // The crystal's own position is passed to the player when it is counted.
                    Level.Player.AddCrystal(Position);
                    CollisionType = CollisionType.Passable;
                    // Update removes crystals once their scale reaches zero, so this per-frame
                    // shrink sets how long the collection effect lasts.
                    ShrinkAmount = new Vector2(0.1f, 0.1f);
                    Origin = new Vector2(12, 12);

                    // The clash effect is rotated a quarter turn (-π/2) so it faces the direction
                    // of the hit. Update removes it when its last animation frame is reached.
                    Event spawnedEvent = Level.spawnEvent(new Vector2(entity.Position.X, entity.Position.Y), CLASH);
                    spawnedEvent.rotation = -(float)Math.PI / 2;
                    break;
                // A question block turns into an empty block, bumps up and back, and releases a
                // coin. Because its type becomes BLOCK_EMPTY, this case cannot fire twice.
                case BLOCK_QUESTION:
                    SwitchAnimation(BLOCK_EMPTY);
                    type = BLOCK_EMPTY;
                    // The bump is only built if no path is already running, so a hit during an
                    // existing movement does not stack a second one.
                    if (path == null)
                    {
                        // The bump goes to an offset 4 pixels up and then back to the start, while
                        // the scale grows to 1.2 and returns to 1 at the matching waypoints.
                        path = new MovePath(0.33f, false);
                        List<Vector2> bumpPoints = new List<Vector2>();
                        bumpPoints.Add(new Vector2(0, -4));
                        bumpPoints.Add(new Vector2(0, 0));
                        path.Waypoints = bumpPoints;
                        // prePathPosition and lerpingPosition both start at the block's current
                        // position before the bump path takes over.
                        prePathPosition = position;
                        lerpingPosition = position;
                        // Scale values are given per waypoint, in the same order as the positions
                        // above.
                        List<Vector2> bumpScales = new List<Vector2>();
                        bumpScales.Add(new Vector2(1.2f, 1.2f));
                        bumpScales.Add(new Vector2(1, 1));
                        path.WaypointScales = bumpScales;

                        // The coin is passable and follows its own short path 64 pixels upward
                        // from the block.
                        Event releasedEvent = Level.spawnEvent(position, COIN_POPOUT);
                        releasedEvent.CollisionType = CollisionType.Passable;
                        releasedEvent.path = new MovePath(0.15f, false);
                        List<Vector2> releasePoints = new List<Vector2>();
                        releasePoints.Add(new Vector2(0, -64));
                        releasedEvent.path.Waypoints = releasePoints;
                        releasedEvent.prePathPosition = position;
                        releasedEvent.lerpingPosition = position;
                    }
                    break;
            }
        }

        /// <summary>
        /// Event functionality when hit on left
        /// </summary>
        /// <param name="entity">Entity that collided with the event</param>
        public override void hitLeft(Entity entity)
        {
            // The filter mirrors hitBottom: the other event's type when an event hits, this
            // event's own type when the player hits.
            if (entity is Event)
            {
                Event collidedEvent = (Event)entity;
                String type = collidedEvent.Type;

                //ignore non world collisions
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }
            }
            else if (entity is Player)
            {
                //ignore non world collisions
                String type = this.type;
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }

                // A dashing player resolves the hit entirely in the switch below and then returns.
                // That return skips base.hitLeft and the second switch, even for types the switch
                // does not list.
                Player tempPlayer = (Player)entity;
                //checks to determine if player is dashing into events
                if (tempPlayer.Dashing)
                {
                    // This local holds this event's own type, so each case describes what happens
                    // to this event when dashed into from the left.
                    switch (type)
                    {
                        // A dashed water walker dies: it scores, switches to its dead type and
                        // becomes passable. Update removes it once its death timer finishes.
                        case WATER_WALKER:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                            upPlayerPoints(100);
                            SwitchAnimation(WATER_WALKER_DEAD);
                            Type = WATER_WALKER_DEAD;
                            maxVelocity.X = 0;
                            CollisionType = CollisionType.Passable;
                            break;
                        // A dashed fly gets gravity back, so it falls while spinning, passable and
                        // inactive.
                        case FLY:
                            maxVelocity.Y = Global.maxVelocityY;
                            acceleration.Y = Global.accelerationY;

                            upPlayerPoints(100);
                            RotateAmount = 0.1f;
                            origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                            CollisionType = CollisionType.Passable;
                            active = false;
                            break;

                        //differentiate if LadyBug is squished or ramped
                        case LADYBUG:
                            // A ladybug is squashed flat when the player has no path. When the
                            // player is on a path, it is instead spun off like a bumped ladybug,
                            // with no points.
                            if (entity.Path == null)
                            {
                                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                                upPlayerPoints(100);
                                SwitchAnimation(LADYBUG_SQUASHED);
                                Type = LADYBUG_SQUASHED;
                                maxVelocity.X = 0;
                                maxVelocity.Y = 0;
                                CollisionType = CollisionType.Passable;
                            }
                            else
                            {
                                RotateAmount = 0.1f;
                                origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                                CollisionType = CollisionType.Passable;
                                active = false;
                            }
                            break;
                        case ROLY_POLY:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                            upPlayerPoints(100);
                            // Re-activating as rolled up re-runs Activate for the new type. The
                            // position is moved 8 pixels right and 6 up, and the roll heads right,
                            // away from a player hitting from the left.
                            Activate(position + new Vector2(8, -6), ROLY_POLY_ROLLED_UP, Level, Gameplay.Facing.right);
                            break;

                        case ROLY_POLY_STOPPED:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                            Activate(position + new Vector2(8, -6), ROLY_POLY_ROLLED_UP, Level, Gameplay.Facing.right);
                            break;

                        case ROLY_POLY_ROLLED_UP:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                            Activate(position + new Vector2(8, -6), ROLY_POLY_ROLLED_UP, Level, Gameplay.Facing.right);
                            break;
                    }
                    // Return without the base left-side response, so a dash never stops the player
                    // on these events.
                    return;
                }
            }

            // The base class handles the physical left-side response first, then the type switch
            // reacts.
            base.hitLeft(entity);
            switch (type)
            {
                // Water walkers lose half their horizontal speed and turn right, away from the
                // left-side hit. A rolled-up roly poly splats them.
                case WATER_WALKER_BOUNCEABLE:
                case WATER_WALKER:
                    // A walker moving at -60 leaves the hit at -30 before the facing flip sends
                    // later pushes to the right.
                    velocity.X /= 2;
                    if (facing == Gameplay.Facing.left)
                    {
                        facing = Gameplay.Facing.right;
                    }
                    // The splat reuses the ladybug ramp-splat animation and type. Update then
                    // counts down the death timer and removes it.
                    if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                        SwitchAnimation(LADYBUG_RAMP_SPLAT);
                        type = LADYBUG_RAMP_SPLAT;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
                // Flies simply turn to face right; their speed is rebuilt by the +100 per frame
                // push in Update.
                case FLY:
                    if (facing == Facing.left)
                    {
                        facing = Facing.right;
                    }
                    break;
                // A ladybug hit on its left turns right. A hit from an entity on a path launches
                // it, and a rolled-up roly poly splats it.
                case LADYBUG:
                    if (facing == Gameplay.Facing.left)
                    {
                        facing = Gameplay.Facing.right;
                    }
                    // This launch is the same as a bottom bump from a moving block, including the
                    // front layer and the forced jump.
                    if (entity.Path != null)
                    {
                        RotateAmount = 0.1f;
                        origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                        CollisionType = CollisionType.Passable;
                        active = false;
                        layer = 0f;

                        this.resetTimer(FORCED_JUMP_TIMER_NAME);
                        forceJump = true;
                    }
                    else if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                        SwitchAnimation(LADYBUG_RAMP_SPLAT);
                        type = LADYBUG_RAMP_SPLAT;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
                // A walking roly poly turns around, or is squashed when a rolled-up roly poly hits
                // it. The squashed type is removed after its death timer in Update.
                case ROLY_POLY:
                    if (facing == Gameplay.Facing.left)
                    {
                        facing = Gameplay.Facing.right;
                    }
                    if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        SwitchAnimation(GOOMBA_SQUASHED);
                        type = GOOMBA_SQUASHED;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
                // The rolled-up roly poly acts as a projectile: it bounces off walls, breaks or
                // turns blocks, squashes other roly polies and hops over ladybugs.
                case ROLY_POLY_ROLLED_UP:
                    // Only non-physics entities, such as tiles, reverse both velocity and
                    // acceleration. Moving entities are handled by the facing and type checks
                    // below instead.
                    if (!(entity is PhysicsEntity))
                    {
                        velocity.X *= -1;
                        acceleration.X *= -1;
                    }
                    // The brick effects run only when the hit is against a world entity while
                    // rolling left. The facing flip to right means the same wall will not trigger
                    // them again until the roll turns back.
                    if (!(entity is Event) && facing == Gameplay.Facing.left)
                    {
                        facing = Facing.right;

                        //break or turn the block that was hit
                        if (entity.Type == BREAKABLE_BRICK)
                        {
                            // A plain brick becomes passable and blank, scatters fragment events
                            // and gives 50 points.
                            entity.CollisionType = CollisionType.Passable;
                            entity.SwitchAnimation(BLANK);
                            spawnBricks(entity.Position);
                            upPlayerPoints(50);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_CRYSTAL)
                        {
                            // Item bricks become turning blocks, spawn their item one tile above,
                            // freeze on the last animation frame and bounce. The multicrystal
                            // brick is treated the same as the crystal brick here.
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), CRYSTAL);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_BEETLE_HELMET)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), BEETLE_HELMET);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_GRASSHOPPER_HELMET)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), GRASSHOPPER_HELMET);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_BUTTERFLY_HELMET)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), BUTTERFLY_HELMET);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_MULTICRYSTAL)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), CRYSTAL);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }

                        // The bump sound plays only when the roller is inside the camera view
                        // computed in Update. The if-not-playing call keeps repeated hits from
                        // stacking sounds.
                        if (onScreen)
                        {
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1f, 0f, 0f);
                        }

                        //spawn clash object
                        Event clashObject = Level.spawnEvent(new Vector2(entity.Position.X + Global.TileSizeX, entity.Position.Y), CLASH);
                        // The clash is spawned one tile to the right of the hit entity and faces
                        // right, matching the side the roller bounced away on.
                        clashObject.facing = Gameplay.Facing.right;
                    }
                    // Rolled-up roly polies meeting each other are both squashed. Meeting a
                    // ladybug or a splatted ladybug instead scores and hops over it.
                    if (entity is Event)
                    {
                        Event tempEvent = (Event)entity;
                        if (tempEvent.type == ROLY_POLY_ROLLED_UP)
                        {
                            SwitchAnimation(GOOMBA_SQUASHED);
                            type = GOOMBA_SQUASHED;
                            CollisionType = CollisionType.Passable;
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1f, 0f, 0f);
                        }
                        else if (tempEvent.type == LADYBUG || tempEvent.type == LADYBUG_RAMP_SPLAT)
                        {
                            // The hop uses a 200 forced-jump timer counted at 16 per update in
                            // Update, which gives a fixed number of upward pushes.
                            upPlayerPoints(100);

                            //bounce off bug action
                            Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = true;
                        }
                    }
                    break;
                // A player pushing a stopped roly poly starts it rolling in the player's facing
                // direction. A rolled-up roly poly squashes it.
                case ROLY_POLY_STOPPED:
                    if (entity is Player)
                    {
                        // Position is kept unchanged here, unlike the dash case, which shifts the
                        // roly poly before rolling.
                        Activate(position, ROLY_POLY_ROLLED_UP, Level, entity.Facing);
                    }
                    if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        SwitchAnimation(GOOMBA_SQUASHED);
                        type = GOOMBA_SQUASHED;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
            }
        }

        /// <summary>
        /// Event functionality when hit on right side
        /// </summary>
        /// <param name="entity">Entity that collided with the event</param>
        public override void hitRight(Entity entity)
        {
            // Mirror of hitLeft for the right side: the same filters and cases with left and right
            // swapped, including a negative X spawn offset and a clash placed one tile to the
            // left.
            if (entity is Event)
            {
                Event collidedEvent = (Event)entity;
                String type = collidedEvent.Type;

                //ignore non world collisions
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }
            }
            else if (entity is Player)
            {
                String type = this.type;

                //ignore non world collisions
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }

                // A dash from the right is resolved the same way as in hitLeft and also returns
                // before the base response.
                Player tempPlayer = (Player)entity;
                //checks to determine if player is dashing into events
                if (tempPlayer.Dashing)
                {
                    switch (type)
                    {
                        case WATER_WALKER:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                            upPlayerPoints(100);
                            SwitchAnimation(WATER_WALKER_DEAD);
                            Type = WATER_WALKER_DEAD;
                            maxVelocity.X = 0;
                            CollisionType = CollisionType.Passable;
                            break;
                        case FLY:
                            maxVelocity.Y = Global.maxVelocityY;
                            acceleration.Y = Global.accelerationY;
                            upPlayerPoints(100);
                            RotateAmount = 0.1f;
                            origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                            CollisionType = CollisionType.Passable;
                            active = false;
                            break;

                        case LADYBUG:
                            if (entity.Path == null)
                            {
                                BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                                upPlayerPoints(100);
                                SwitchAnimation(LADYBUG_SQUASHED);
                                Type = LADYBUG_SQUASHED;
                                maxVelocity.X = 0;
                                maxVelocity.Y = 0;
                                CollisionType = CollisionType.Passable;
                            }
                            else
                            {
                                RotateAmount = 0.1f;
                                origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                                CollisionType = CollisionType.Passable;
                                active = false;
                            }
                            break;
                        case ROLY_POLY:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                            upPlayerPoints(100);
                            // The roll is shifted 8 pixels left and 6 up and heads left, away from
                            // a player hitting from the right.
                            Activate(position + new Vector2(-8, -6), ROLY_POLY_ROLLED_UP, Level, Gameplay.Facing.left);
                            break;

                        case ROLY_POLY_STOPPED:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                            Activate(position + new Vector2(-8, -6), ROLY_POLY_ROLLED_UP, Level, Gameplay.Facing.left);
                            break;

                        case ROLY_POLY_ROLLED_UP:
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                            Activate(position + new Vector2(-8, -6), ROLY_POLY_ROLLED_UP, Level, Gameplay.Facing.left);
                            break;
                    }
                    // Skipping base.hitRight keeps a dashing player from being stopped by these
                    // events.
                    return;
                }
            }

            // The base right-side response runs before the reactions below. A rolled-up roly poly
            // then reverses on tiles and breaks bricks only while facing right.
            base.hitRight(entity);
            switch (type)
            {
                case WATER_WALKER_BOUNCEABLE:
                case WATER_WALKER:
                    velocity.X /= 2;
                    if (facing == Gameplay.Facing.right)
                    {
                        facing = Gameplay.Facing.left;
                    }
                    if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                        SwitchAnimation(LADYBUG_RAMP_SPLAT);
                        type = LADYBUG_RAMP_SPLAT;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
                case FLY:
                    if (facing == Facing.right)
                    {
                        facing = Facing.left;
                    }
                    break;
                case LADYBUG:
                    if (facing == Gameplay.Facing.right)
                    {
                        facing = Gameplay.Facing.left;
                    }
                    if (entity.Path != null)
                    {
                        RotateAmount = 0.1f;
                        origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                        CollisionType = CollisionType.Passable;
                        active = false;
                        layer = 0f;

                        this.resetTimer(FORCED_JUMP_TIMER_NAME);
                        forceJump = true;
                    }
                    else if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                        SwitchAnimation(LADYBUG_RAMP_SPLAT);
                        type = LADYBUG_RAMP_SPLAT;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
                case ROLY_POLY:
                    if (facing == Gameplay.Facing.right)
                    {
                        facing = Gameplay.Facing.left;
                    }
                    if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        SwitchAnimation(GOOMBA_SQUASHED);
                        type = GOOMBA_SQUASHED;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
                case ROLY_POLY_ROLLED_UP:
                    if (!(entity is PhysicsEntity))
                    {
                        velocity.X *= -1;
                        acceleration.X *= -1;
                    }
                    // The condition matches the facing that points into the hit side, so the
                    // roller breaks a block once and then turns left.
                    if (!(entity is Event) && facing == Gameplay.Facing.right)
                    {
                        facing = Facing.left;

                        //break or turn the block that was hit
                        if (entity.Type == BREAKABLE_BRICK)
                        {
                            entity.CollisionType = CollisionType.Passable;
                            entity.SwitchAnimation(BLANK);
                            spawnBricks(entity.Position);
                            upPlayerPoints(50);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_CRYSTAL)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), CRYSTAL);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_BEETLE_HELMET)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), BEETLE_HELMET);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_GRASSHOPPER_HELMET)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), GRASSHOPPER_HELMET);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_BUTTERFLY_HELMET)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), BUTTERFLY_HELMET);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }
                        else if (entity.Type == BREAKABLE_BRICK_MULTICRYSTAL)
                        {
                            changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), CRYSTAL);
                            entity.CurrentAnimation.HoldLastFrame = true;
                            entity.CurrentAnimation.Looped = false;
                            Entity.SetToBounce(entity);
                        }

                        if (onScreen)
                        {
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1f, 0f, 0f);
                        }

                        //add clash event to world
                        Event clashObject = Level.spawnEvent(new Vector2(entity.Position.X - Global.TileSizeX, entity.Position.Y), CLASH);
                        // The clash appears one tile left of the hit entity and faces left.
                        clashObject.facing = Gameplay.Facing.left;
                    }
                    if (entity is Event)
                    {
                        Event tempEvent = (Event)entity;
                        if (tempEvent.type == ROLY_POLY_ROLLED_UP)
                        {
                            SwitchAnimation(GOOMBA_SQUASHED);
                            type = GOOMBA_SQUASHED;
                            CollisionType = CollisionType.Passable;
                            BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySoundIfNotPlaying("wallbump_shortened", 1f, 0f, 0f);
                        }
                        else if (tempEvent.type == LADYBUG || tempEvent.type == LADYBUG_RAMP_SPLAT)
                        {
                            upPlayerPoints(100);
                            //bounce off bug action
                            Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = true;
                        }
                    }
                    break;
                case ROLY_POLY_STOPPED:
                    if (entity is Player)
                    {
                        Activate(position, ROLY_POLY_ROLLED_UP, Level, entity.Facing);
                    }
                    if (entity is Event && ((Event)entity).type == ROLY_POLY_ROLLED_UP)
                    {
                        SwitchAnimation(GOOMBA_SQUASHED);
                        type = GOOMBA_SQUASHED;
                        CollisionType = CollisionType.Passable;
                    }
                    break;
            }
        }

        /// <summary>
        /// Event functionality when hit on top Side
        /// </summary>
        /// <param name="entity">Entity that collided with the event</param>
        public override void hitTop(Entity entity)
        {
            // Top-side collision handler. It filters pickups the same way as the other sides, then
            // world entities below may be broken or turned. Finally, after the base response, the
            // type switch handles being stomped.
            if (entity is Event)
            {
                Event collidedEvent = (Event)entity;
                String type = collidedEvent.Type;

                //ignore non world collisions
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }
            }
            else if (entity is Player)
            {
                //ignore non world collisions
                String type = this.type;
                if (type == CRYSTAL ||
                    type == BEETLE_HELMET ||
                    type == GRASSHOPPER_HELMET ||
                    type == BUTTERFLY_HELMET ||
                    type == TRANSITION_STAR)
                {
                    return;
                }
            }
            //add functionality to bounce up breakable bricks
            else if (entity.Type == BREAKABLE_BRICK)
            {
                // Plain bricks are broken here only by a rolled-up roly poly. Any other event type
                // leaves the brick intact.
                if (type == ROLY_POLY_ROLLED_UP)
                {
                    entity.CollisionType = CollisionType.Passable;
                    entity.SwitchAnimation(BLANK);
                    spawnBricks(entity.Position);
                    upPlayerPoints(50);
                }
            }
            else if (entity.Type == BREAKABLE_BRICK_CRYSTAL)
            {
                // Unlike the plain brick branch, the item-brick branches do not check this event's
                // type, so any event reaching them turns the block and releases its item.
                changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), CRYSTAL);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_BEETLE_HELMET)
            {
                changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), BEETLE_HELMET);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_GRASSHOPPER_HELMET)
            {
                changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), GRASSHOPPER_HELMET);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_BUTTERFLY_HELMET)
            {
                changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), BUTTERFLY_HELMET);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                Entity.SetToBounce(entity);
            }
            else if (entity.Type == BREAKABLE_BRICK_MULTICRYSTAL)
            {
                changeEntityAndSpawn(entity, TURNING_BLOCK, new Vector2(entity.Position.X, entity.Position.Y - Global.TileSizeY), CRYSTAL);
                entity.CurrentAnimation.HoldLastFrame = true;
                entity.CurrentAnimation.Looped = false;
                Entity.SetToBounce(entity);
            }

            // The base top-side response runs before the stomp reactions, so the colliding entity
            // has already been handled physically.
            base.hitTop(entity);
            switch (type)
            {
                // Only the player squashes a waiter. The squashed waiter keeps falling with its
                // horizontal cap at zero and is removed by its next bottom hit.
                case LADYBUG_WAITER:
                    if (entity is Player)
                    {
                        //squash ladybug waiter when player jumps on
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                        upPlayerPoints(100);
                        SwitchAnimation(LADYBUG_WAITER_SQUASHED);
                        type = LADYBUG_WAITER_SQUASHED;
                        maxVelocity.X = 0;
                    }
                    break;
                // A stomped water walker dies whatever entity landed on it, as long as it passed
                // the filters above.
                case WATER_WALKER:
                    BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                    upPlayerPoints(100);
                    SwitchAnimation(WATER_WALKER_DEAD);
                    Type = WATER_WALKER_DEAD;
                    maxVelocity.X = 0;
                    CollisionType = CollisionType.Passable;
                    break;
                // A stomped fly regains gravity and tumbles away, passable and inactive.
                case FLY:
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;

                    upPlayerPoints(100);
                    RotateAmount = 0.1f;
                    origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                    CollisionType = CollisionType.Passable;
                    active = false;
                    break;
                //differentiate if LadyBug is squished or ramped
                case LADYBUG:
                    // A ladybug stomped by an entity without a path is squashed and scores. One
                    // stomped by an entity on a path is spun off instead, with no points.
                    if (entity.Path == null)
                    {
                        BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("squashedbug");
                        upPlayerPoints(100);
                        SwitchAnimation(LADYBUG_SQUASHED);
                        Type = LADYBUG_SQUASHED;
                        maxVelocity.X = 0;
                        maxVelocity.Y = 0;
                        CollisionType = CollisionType.Passable;
                    }
                    else
                    {
                        RotateAmount = 0.1f;
                        origin = new Vector2(Global.TileSizeX / 2, Global.TileSizeY / 2);
                        CollisionType = CollisionType.Passable;
                        active = false;
                    }
                    break;
                // Stomping a walking roly poly curls it into the stopped type and zeroes its
                // horizontal cap so it stays put.
                case ROLY_POLY:
                    BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                    upPlayerPoints(100);
                    Activate(position, ROLY_POLY_STOPPED, Level, facing);
                    maxVelocity.X = 0;
                    break;
                // Stomping a stopped roly poly sends it rolling away from the side the stomper
                // came from, judged by hitbox centres.
                case ROLY_POLY_STOPPED:
                    BugGame.ScreenManagerGroup.ScreenManager.audioManager.PlaySound("rolypoly");
                    Rectangle eventHitBox = entity.HitboxWorld();
                    Facing playerFacing;
                    // A stomper centred at X 100 on a roly poly centred at X 110 is to its left,
                    // so the roll heads right.
                    if (eventHitBox.Center.X < this.HitboxWorld().Center.X)
                    {
                        playerFacing = Gameplay.Facing.right;
                    }
                    else
                    {
                        playerFacing = Gameplay.Facing.left;
                    }
                    Activate(position, ROLY_POLY_ROLLED_UP, Level, playerFacing);
                    break;
                // Landing on a rolling roly poly stops it, which lets the player ride or kick it
                // again later.
                case ROLY_POLY_ROLLED_UP:
                    if (entity is Player)
                    {
                        Activate(position, ROLY_POLY_STOPPED, Level, facing);
                    }
                    break;
            }
        }
        #endregion

        #region Initalize Methods

        /// <summary>
        /// Event method use similar to a constructor, 
        /// </summary>
        /// <param name="position">Position of the event in the game world</param>
        /// <param name="type">Type of event residing in the world based on event constants</param>
        /// <param name="level">Level in which the event resides</param>
        /// <param name="facing">Direction the event would be facing</param>
        public override void Activate(Vector2 position, String type, Level level, Facing facing)
        {
            // The base Activate runs first. The lines after it then apply the Event defaults that
            // every type starts from before its own case adjusts them.
            base.Activate(position, type, level, facing);

            // These defaults apply to every type unless a case below overrides them, so
            // re-activating into a new type also resets movability, layer and pit checking.
            movable = true;
            layer = Global.eventLayer;
            wontDropInPits = false;
            // Starting as grounded keeps checkForPits working from the first frame for walkers
            // placed on the floor.
            isOnSomething = true;
            // Each call records the current spawn point, so a roly poly re-activated after a dash
            // gets its new shifted position as home.
            homePosition = position;
            baseAnimation = type; 

            TimerCustom waitTimer;
            // The lookup relies on the constructors having added the wait timer; its limit is
            // reset to 500 here and shortened only for waiters.
            Timers.TryGetValue(WAIT_TIMER_NAME, out waitTimer);
            waitTimer.MaxMilliseconds = 500;

            // Types not listed keep the base Activate settings plus the defaults above.
            switch (type)
            {
                // Stars fall under gravity while shrinking by 0.02 per frame. Update removes them
                // when scale reaches zero, so a star at scale 1 lasts about 50 frames.
                case STAR:
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;

                    CollisionType = CollisionType.Passable;
                    ShrinkAmount = new Vector2(0.02f, 0.02f);
                    break;

                // These one-shot effects are frozen in place and passable. Update removes them on
                // a fixed animation frame.
                case GRASSHOPPER_WHITE:
                case RUNNING_BEETLE_WHITE:
                case LEAF:
                case SHRINKING_CIRCLE:
                    maxVelocity.X = 0;
                    maxVelocity.Y = 0;
                    CollisionType = CollisionType.Passable;
                    break;

                // Flies have no gravity or vertical speed and lighter drag, so the +100 per frame
                // push in Update sends them sideways at their cap.
                case FLY:
                    wontDropInPits = false;
                    drag.X = Global.dragX / 1.5f;
                    drag.Y = Global.dragY;
                    // The horizontal cap is 40 below the global cap; with a global cap of 300 a
                    // fly tops out at 260.
                    maxVelocity.X = Global.maxVelocityX - 40;
                    maxVelocity.Y = 0;
                    acceleration.Y = 0;
                    hitbox = new Rectangle(0, 0, 20, 20);
                    hitboxOffset = new Vector2(2f, 4f);
                    break;

                //event attached to the ladybug waiter so the ladybug doesn't always move
                case LADYBUG_WAITER:
                    // The waiter stays inactive and weightless until the player passes it in
                    // Update. Its short 100 wait limit is used between jumps.
                    waitTimer.MaxMilliseconds = 100;
                    active = false;
                    acceleration.Y = 0;
                    hitbox = new Rectangle(0, 0, 20, 20);
                    hitboxOffset = new Vector2(2f, 4f);
                    drag.X = 10f;
                    drag.Y = Global.dragY;
                    // Dividing by 4.3 gives walkers a fraction of the global speed; with a cap of
                    // 430 they top out at 100.
                    maxVelocity.X = Global.maxVelocityX / 4.3f;
                    maxVelocity.Y = Global.maxVelocityY;

                    //rotate and flip item for spriting
                    origin = new Vector2(12, 12);
                    // The waiter checks the tile to its right to choose how it is drawn. An
                    // impassable tile leaves the sprite upright; anything else rotates it half a
                    // turn around its 12,12 origin.
                    Vector2 tilePosition = level.convertPositionToTilePosition(this.position);
                    Entity tileToTheRight = level.getTile((int)tilePosition.X + 1, (int)tilePosition.Y);
                    // A missing tile is handled by the null check and counts as not impassable.
                    if (tileToTheRight != null && tileToTheRight.CollisionType == CollisionType.Impassable)
                    {
                        spriteEffects = SpriteEffects.None;
                    }
                    else
                    {
                        // Update undoes this rotation and sets the origin back to zero once the
                        // player passes, so the waiter drops upright.
                        rotation = (float)Math.PI;
                    }
                    break;

                // The tunnel reverser is passable and marks its tunnel position as the end.
                case HOLLOW_BRICK_REVERSER:
                    CollisionType = CollisionType.Passable;
                    insideTunnel = Enums.TunnelPosition.End;
                    break;

                //world items that don't need updating
                case BEETLE_HELMET:
                // Helmets only shrink their hitbox to 16 by 16, offset 4 right and 8 down; they
                // otherwise keep the default physics.
                case GRASSHOPPER_HELMET:
                case BUTTERFLY_HELMET:
                    hitbox = new Rectangle(0, 0, 16, 16);
                    hitboxOffset = new Vector2(4f, 8f);
                    break;

                // Crystals use a 20 by 20 hitbox inset by 2 pixels on each axis.
                case CRYSTAL:
                    hitbox = new Rectangle(0, 0, 20, 20);
                    hitboxOffset = new Vector2(2f, 2f);
                    break;

                // Clash and death mantis are passable visual effects; Update removes the clash
                // after its last frame and makes the mantis follow the player.
                case CLASH:
                    CollisionType = CollisionType.Passable;
                    wontDropInPits = false;
                    break;

                case DEATH_MANTIS:
                    CollisionType = CollisionType.Passable;
                    break;

                // Score popups rise along a path, are drawn in front and shrink to nothing. Update
                // removes them once their scale reaches zero.
                case SCORE_50:
                case SCORE_100:
                case SCORE_1000:
                    layer = 0f;
                    wontDropInPits = false;
                    CollisionType = CollisionType.Passable;
                    // The path passes through waypoint offsets of 48 pixels up and then 15 pixels
                    // up, so the number rises and settles back slightly.
                    path = new MovePath(.11f, false);
                    List<Vector2> pathPoints = new List<Vector2>();
                    pathPoints.Add(new Vector2(0, -48));
                    pathPoints.Add(new Vector2(0, -15));
                    path.Waypoints = pathPoints;
                    prePathPosition = this.position;
                    lerpingPosition = this.position;
                    // The scale goes from 1 to 0 across the two waypoints, so the popup has
                    // vanished by the end of the path.
                    List<Vector2> pathScales = new List<Vector2>();
                    pathScales.Add(new Vector2(1, 1));
                    pathScales.Add(new Vector2(0, 0));
                    path.WaypointScales = pathScales;
                    break;

                // The transition star starts at double size, spins at 0.2 per frame and shrinks
                // 0.05 per frame, so it disappears after about 40 frames.
                case TRANSITION_STAR:
                    wontDropInPits = false;
                    scale = new Vector2(2f, 2f);
                    RotateAmount = 0.2f;
                    ShrinkAmount = new Vector2(0.05f, 0.05f);
                    CollisionType = CollisionType.Passable;
                    origin = new Vector2(36, 36);
                    layer = 0f;
                    break;

                // Bouncing water walkers start with no gravity and are set up exactly like plain
                // water walkers; Update gives gravity back only when they leave their home height.
                case WATER_WALKER_BOUNCEABLE:
                    acceleration.Y = 0;
                    hitbox = new Rectangle(0, 0, 20, 20);
                    hitboxOffset = new Vector2(2f, 8f);
                    drag.X = 10f;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 4.3f;
                    maxVelocity.Y = Global.maxVelocityY;
                    break;

                case WATER_WALKER:
                    acceleration.Y = 0;
                    hitbox = new Rectangle(0, 0, 20, 20);
                    hitboxOffset = new Vector2(2f, 8f);
                    drag.X = 10f;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 4.3f;
                    maxVelocity.Y = Global.maxVelocityY;
                    break;

                // Ladybugs walk with full drag and gravity at about a quarter of the global speed,
                // and turn at ledges because pit checking is on.
                case LADYBUG:
                    wontDropInPits = true;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 4.3f;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    hitbox = new Rectangle(0, 0, 20, 20);
                    hitboxOffset = new Vector2(2f, 4f);
                    break;

                // Walking roly polies use a 20 by 22 hitbox, two pixels taller than ladybugs, and
                // also turn at ledges.
                case ROLY_POLY:
                    wontDropInPits = true;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 4.3f;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    hitbox = new Rectangle(0, 0, 20, 22);
                    hitboxOffset = new Vector2(2f, 2f);
                    break;

                // Rolling roly polies keep base drag and gravity but may exceed the global
                // horizontal cap by 30 percent; they do not turn at ledges.
                case ROLY_POLY_ROLLED_UP:
                    wontDropInPits = false;
                    // With a global cap of 300 the rolling cap is 390, which the +50 per frame
                    // push in Update reaches within a few frames.
                    maxVelocity.X = Global.maxVelocityX * 1.3f;
                    maxVelocity.Y = Global.maxVelocityY;
                    hitbox = new Rectangle(0, 0, 20, 22);
                    hitboxOffset = new Vector2(2f, 2f);
                    break;

                // A stopped roly poly has a horizontal cap of zero, so it only moves vertically
                // until it is kicked into the rolled-up type.
                case ROLY_POLY_STOPPED:
                    wontDropInPits = false;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = 0;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    hitbox = new Rectangle(0, 0, 20, 22);
                    hitboxOffset = new Vector2(2f, 2f);
                    break;

                //add equipment loss to world as an event to be acquired
                case BUTTERFLY_HELMET_LOST:
                // Lost helmets pop upward through a 200 forced jump and drift right from the +50
                // per frame push in Update. They are passable while they fly.
                case BEETLE_HELMET_LOST:
                case GRASSHOPPER_HELMET_LOST:
                    wontDropInPits = false;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 2;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    CollisionType = CollisionType.Passable;
                    // The forced-jump limit is set and the timer reset before forceJump is turned
                    // on, so the pop starts with its full duration.
                    Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                    this.resetTimer(FORCED_JUMP_TIMER_NAME);
                    forceJump = true;
                    break;

                //fragments of bricks used to represent what happen when the brick is smashed
                case BRICK1:
                    // The four brick fragments differ in horizontal cap, sideways push in Update
                    // and spin direction, so they scatter in different directions around a 6,6
                    // origin.
                    wontDropInPits = false;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 2;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    CollisionType = CollisionType.Passable;
                    Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                    this.resetTimer(FORCED_JUMP_TIMER_NAME);
                    forceJump = true;
                    // A 6,6 origin spins the fragment about a point 6 pixels in from its top-left
                    // corner.
                    origin = new Vector2(6f, 6f);
                    RotateAmount = -0.1f;
                    break;
                case BRICK2:
                    wontDropInPits = false;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX / 2;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    CollisionType = CollisionType.Passable;
                    Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                    this.resetTimer(FORCED_JUMP_TIMER_NAME);
                    forceJump = true;
                    origin = new Vector2(6f, 6f);
                    RotateAmount = 0.1f;
                    break;
                case BRICK3:
                    wontDropInPits = false;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    CollisionType = CollisionType.Passable;
                    Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                    this.resetTimer(FORCED_JUMP_TIMER_NAME);
                    forceJump = true;
                    origin = new Vector2(6f, 6f);
                    RotateAmount = -0.3f;
                    break;
                case BRICK4:
                    wontDropInPits = false;
                    drag.X = Global.dragX;
                    drag.Y = Global.dragY;
                    maxVelocity.X = Global.maxVelocityX;
                    maxVelocity.Y = Global.maxVelocityY;
                    acceleration.Y = Global.accelerationY;
                    CollisionType = CollisionType.Passable;
                    Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                    this.resetTimer(FORCED_JUMP_TIMER_NAME);
                    forceJump = true;
                    origin = new Vector2(6f, 6f);
                    RotateAmount = 0.3f;
                    break;
            }
        }

        /// <summary>
        /// First method called after constructor to ensure every variable needed is set properly
        /// </summary>
        public override void SoftReset()
        {
            // Calls the base reset first, then clears only the fields this class adds. The timers
            // and the spawn settings from Activate are left as they are.
            base.SoftReset();           
            // Clearing the warp location here means a reset event has no warp until one is
            // assigned again through WarpLocation.
            warpLocation = null;

            startTile = false;
            endTile = false;
            wontDropInPits = false;
            insideTunnel = Enums.TunnelPosition.None;
            baseAnimation = "";
            homePosition = Vector2.Zero;
            directionChange = 0;
        }
        #endregion

        #region Event Updates

        /// <summary>
        /// Update loop for all types of events
        /// </summary>
        /// <param name="gameTime">Time since last call</param>
        public override void Update(GameTime gameTime)
        {
            // Builds the visible world rectangle by dividing the viewport size by the camera
            // scale. A 1280 by 720 viewport at scale 2 covers 640 by 360 world pixels from the
            // viewport origin.
            Rectangle localView = new Rectangle(Camera.viewPort.X, Camera.viewPort.Y, (int)(Camera.viewPort.Width / Global.CameraScale.X), (int)(Camera.viewPort.Height / Global.CameraScale.Y));
            // onScreen is refreshed before any early return, so the collision handlers always see
            // the current visibility when deciding whether to play sounds.
            onScreen = localView.Intersects(this.HitboxWorld());

            // Blank events, such as broken bricks switched to BLANK, skip pit checks, physics and
            // all per-type logic.
            if (type == BLANK)
            {
                return;
            }
            //make it so any event entity turns around on non passable non impassable tiles
            if (wontDropInPits)
            {
                // The pit check runs before base.Update so a reversed velocity is already in place
                // for this frame's movement.
                checkForPits();
            }

            // The base update applies physics, animation and any path first, so the per-type code
            // below reads this frame's animation frame and scale.
            base.Update(gameTime);

            switch (type)
            {
                // The splash removes itself once its animation reaches the seventh frame (index
                // 6).
                case WATER_SPLASH:
                    if (CurrentAnimation.CurrentFrameIndex >= 6)
                    {
                        Level.removeEvent(this);
                    }
                    break;
                // Stars are forced near the front every frame and removed once shrinking brings
                // scale X to zero or below.
                case STAR:
                    layer = 0.000001f;
                    if (scale.X <= 0)
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // These white effects step their layer back from 0.5 to 0.7 over the first three
                // frames and are removed on the fourth.
                case GRASSHOPPER_WHITE:
                case RUNNING_BEETLE_WHITE:
                    if (CurrentAnimation.CurrentFrameIndex == 0)
                    {
                        layer = 0.5f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 1)
                    {
                        layer = 0.6f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 2)
                    {
                        layer = 0.7f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 3)
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // The leaf moves from nearly the front layer (0.0000001) backward by a factor of
                // ten on each frame and is removed on frame index 6.
                case LEAF:
                    if (CurrentAnimation.CurrentFrameIndex == 0)
                    {
                        layer = 0.0000001f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 1)
                    {
                        layer = 0.000001f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 2)
                    {
                        layer = 0.00001f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 3)
                    {
                        layer = 0.0001f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 4)
                    {
                        layer = 0.001f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 5)
                    {
                        layer = 0.01f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 6)
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // The circle sits just behind the normal event layer, moving slightly further back
                // each frame, and is removed on frame index 3.
                case SHRINKING_CIRCLE:
                    if (CurrentAnimation.CurrentFrameIndex == 0)
                    {
                        layer = Global.eventLayer + 0.00001f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 1)
                    {
                        layer = Global.eventLayer + 0.00002f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 2)
                    {
                        layer = Global.eventLayer + 0.00003f;
                    }
                    else if (CurrentAnimation.CurrentFrameIndex == 3)
                    {
                        Level.removeEvent(this);
                    }
                    break;

                //add background speed up to flies
                case FLY:
                    // An active fly is pushed 100 toward its facing each frame; the cap from
                    // Activate limits the result. Once knocked inactive it only falls.
                    if (active)
                    {
                        if (facing == Facing.right)
                        {
                            velocity.X += 100;
                        }
                        else
                        {
                            velocity.X -= 100;
                        }
                    }
                    break;

                // The clash is removed on its last frame; with 5 frames that is index 4.
                case CLASH:
                    if (CurrentAnimation.FrameCount - 1 <= CurrentAnimation.CurrentFrameIndex)
                    {
                        Level.removeEvent(this);
                    }
                    break;

                //follow the player
                case DEATH_MANTIS:
                    // The mantis moves 3 percent of the rounded distance to the player each frame,
                    // so from X 0 toward a player at X 100 it steps to X 3.
                    position = new Vector2(MathHelper.Lerp((float)Math.Round(position.X), (float)Math.Round(Level.Player.Position.X), 0.03f),
                        MathHelper.Lerp((float)Math.Round(position.Y), (float)Math.Round(Level.Player.Position.Y), 0.03f));
                    layer = 0f;
                    spriteEffects = SpriteEffects.FlipHorizontally;
                    break;

                //ladybug and roly poly events
                case LADYBUG:
                // Active ladybugs and roly polies walk by adding 35 toward their facing each
                // frame. forceJump then drives any pending bounce.
                case ROLY_POLY:
                    if (active)
                    {
                        if (facing == Facing.right)
                        {
                            velocity.X += 35;
                        }
                        else
                        {
                            velocity.X -= 35;
                        }
                    }
                    // While forceJump is set, each update subtracts jumpSpeed from vertical
                    // velocity and marks the event airborne until the forced-jump timer finishes.
                    if (forceJump)
                    {
                        // The timer advances by a fixed 16 per update regardless of real elapsed
                        // time, so a limit of 200 lasts a fixed number of updates (200 / 16 =
                        // 12.5).
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;

                case ROLY_POLY_ROLLED_UP:
                    // The circle timer counts real elapsed milliseconds, unlike the fixed 16 used
                    // for forced jumps.
                    updateTimer(CIRCLE_TIMER, gameTime.ElapsedGameTime.Milliseconds);

                    // Each time the circle timer finishes it restarts, and a shrinking circle is
                    // left at the current position as a trail.
                    if (isTimerDone(CIRCLE_TIMER))
                    {
                        this.resetTimer(CIRCLE_TIMER);
                        Level.spawnEvent(this.Position, SHRINKING_CIRCLE);
                    }
                    // Rolling adds 50 per frame toward the facing; the larger cap from Activate
                    // lets this outrun walking enemies.
                    if (facing == Facing.right)
                    {
                        velocity.X += 50;
                    }
                    else
                    {
                        velocity.X -= 50;
                    }

                    if (forceJump)
                    {
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;
                //make events stop on top of the collided event
                case ROLY_POLY_STOPPED:
                    // A stopped roly poly has no walking push and only handles the upward launch
                    // from a bump.
                    if (forceJump)
                    {
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;

                //bouncing events
                case BRICK1:
                    // Each fragment type gets its own constant sideways push (-50, +50, -75 or
                    // +75) in addition to the forced-jump pop from Activate.
                    velocity.X -= 50;
                    if (forceJump)
                    {
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;
                case BUTTERFLY_HELMET_LOST:
                case BEETLE_HELMET_LOST:
                case GRASSHOPPER_HELMET_LOST:
                // Lost helmets share the rightward push and pop of BRICK2.
                case BRICK2:
                    velocity.X += 50;
                    if (forceJump)
                    {
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;
                case BRICK3:
                    velocity.X -= 75;
                    if (forceJump)
                    {
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;
                case BRICK4:
                    velocity.X += 75;
                    if (forceJump)
                    {
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;

                //squashed events
                case GOOMBA_SQUASHED:
                    // Squashed and dead enemies count down the death timer in real milliseconds
                    // and are removed when it finishes.
                    updateTimer(DEATH_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if (isTimerDone(DEATH_TIMER_NAME))
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // The splatted ladybug types also have both speed caps pinned at zero every frame,
                // so they stay where they were hit until removed.
                case LADYBUG_SQUASHED:
                case LADYBUG_RAMP_SPLAT:
                    maxVelocity.X = 0;
                    maxVelocity.Y = 0;
                    updateTimer(DEATH_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if (isTimerDone(DEATH_TIMER_NAME))
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // Dead water walkers keep only the horizontal cap at zero, so they can still fall
                // while the death timer runs.
                case WATER_WALKER_DEAD:
                    maxVelocity.X = 0;
                    updateTimer(DEATH_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                    if (isTimerDone(DEATH_TIMER_NAME))
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // The waiter stays hidden and inactive until the player is more than one tile to
                // its right, then drops upright and starts its jump cycle.
                case LADYBUG_WAITER:
                    // With TileSizeX of 32 and the waiter at X 200, activation starts once the
                    // player's X exceeds 232.
                    if (Level.Player.Position.X > this.position.X + Global.TileSizeX)
                    {
                        rotation = 0;
                        origin = Vector2.Zero;
                        active = true;
                        acceleration.Y = Global.accelerationY;
                        Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                    }
                    
                    // An active waiter faces the player using the same one-tile threshold.
                    if (active)
                    {
                        if (Level.Player.Position.X > this.position.X + Global.TileSizeX)
                        {
                            spriteEffects = SpriteEffects.None;
                        }
                        else
                        {
                            spriteEffects = SpriteEffects.FlipHorizontally;
                        }
                        // The waiter jumps only after its wait timer is done, which hitBottom
                        // advances on landings. The animation name strings select the jumping or
                        // waiting look.
                        if (isTimerDone(WAIT_TIMER_NAME))
                        {
                            // Once the waiter jumps it keeps being lifted until the forced-jump
                            // timer ends.
                            SwitchAnimation("JumperJumping");
                            if (forceJump)
                            {
                                updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                                isOnSomething = false;
                                velocity.Y -= Global.jumpSpeed;
                                if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                                {
                                    // Resetting the wait timer together with the forced-jump timer
                                    // makes the waiter pause again after each jump.
                                    this.resetTimer(WAIT_TIMER_NAME);
                                    this.resetTimer(FORCED_JUMP_TIMER_NAME);
                                    forceJump = false;
                                }
                            }
                            // directionChange from hitBottom is added every frame of the jump,
                            // steering the waiter toward where the player was at its last landing.
                            velocity.X += directionChange;
                        }
                        else
                        {
                            SwitchAnimation("JumperWaiting");
                        }
                    }
                    break;

                // Score popups, the transition star and collected crystals are removed once either
                // scale axis has shrunk to zero or below.
                case SCORE_50:
                case SCORE_100:
                case SCORE_1000:
                case TRANSITION_STAR:
                case CRYSTAL:
                    // Checking both axes covers shrinks that are not the same on X and Y.
                    if (scale.X <= 0 || scale.Y <= 0)
                    {
                        Level.removeEvent(this);
                    }
                    break;

                // Water walkers rest at their home height, jump when the player is within two
                // tiles, and otherwise alternate between waiting and sliding.
                case WATER_WALKER_BOUNCEABLE:
                case WATER_WALKER:
                    // Outside a jump, a walker within 4 pixels of its home height snaps exactly
                    // onto it so the equality check below holds.
                    if (!forceJump)
                    {
                        // A walker at Y 197 with home 200 is 3 away and snaps to 200; at Y 195 it
                        // keeps falling under gravity.
                        if (Math.Abs(position.Y - homePosition.Y) < 4)
                        {
                            position.Y = homePosition.Y;
                        }
                        if (position.Y == homePosition.Y)
                        {
                            acceleration.Y = 0;
                            velocity.Y = 0;
                            // A player within two tiles horizontally (64 pixels with 32-pixel
                            // tiles) triggers a 200 forced jump.
                            if (Math.Abs(Level.Player.Position.X - position.X) < Global.TileSizeX * 2)
                            {
                                Timers[FORCED_JUMP_TIMER_NAME].MaxMilliseconds = 200;
                                this.resetTimer(FORCED_JUMP_TIMER_NAME);
                                forceJump = true;
                            }
                            else
                            {
                                // The wait only counts down while the walker is nearly still,
                                // under 1 in horizontal speed, so it pauses fully between slides.
                                if (Math.Abs(velocity.X) < 1)
                                {
                                    updateTimer(WAIT_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);
                                }

                                // After the wait, the move timer runs and pushes 10 per frame
                                // toward the facing. When it finishes, both timers restart and the
                                // walker waits again.
                                if (isTimerDone(WAIT_TIMER_NAME))
                                {
                                    updateTimer(MOVE_TIMER_NAME, gameTime.ElapsedGameTime.Milliseconds);

                                    if (!isTimerDone(MOVE_TIMER_NAME))
                                    {
                                        if (facing == Facing.right)
                                        {
                                            velocity.X += 10;
                                        }
                                        else
                                        {
                                            velocity.X -= 10;
                                        }
                                    }
                                    else
                                    {
                                        // Restarting both timers sends the walker back to its
                                        // waiting phase.
                                        this.resetTimer(MOVE_TIMER_NAME);
                                        this.resetTimer(WAIT_TIMER_NAME);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Away from home height, gravity is switched back on so the walker
                            // falls back toward it.
                            acceleration.Y = Global.accelerationY;
                        }
                    }
                    else
                    {
                        // During a jump, horizontal speed is zeroed so the walker rises straight
                        // up. Gravity is on, and jumpSpeed is subtracted each update until the
                        // fixed-step timer ends.
                        velocity.X = 0;
                        acceleration.Y = Global.accelerationY;
                        updateTimer(FORCED_JUMP_TIMER_NAME, 16);
                        isOnSomething = false;
                        velocity.Y -= Global.jumpSpeed;
                        if (isTimerDone(FORCED_JUMP_TIMER_NAME))
                        {
                            this.resetTimer(FORCED_JUMP_TIMER_NAME);
                            forceJump = false;
                        }
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Checks if the event is going to fall into a pit
        /// </summary>
        private void checkForPits()
        {
            // Only grounded events are checked, and only when their X sits exactly on a tile
            // boundary, so the test runs once per tile crossed.
            if (isOnSomething)
            {
                //make events turn around at ledges and pits
                if ((int)this.position.X % Global.TileSizeX == 0)
                {
                    // The tile under the hitbox centre is found first, then the tile one row below
                    // it and one column ahead in the direction of travel.
                    Vector2 oldPosition = Level.convertPositionToTilePosition(new Vector2(this.HitboxWorld().Center.X, this.HitboxWorld().Center.Y));
                    // One row down is the floor under the event; the next lines shift it to the
                    // floor tile ahead.
                    Vector2 newPosition = new Vector2(oldPosition.X, oldPosition.Y + 1);
                    // An event at tile 5,3 moving right checks tile 6,4; moving left checks 4,4.
                    if (velocity.X > 0)
                    {
                        newPosition = new Vector2(newPosition.X + 1, newPosition.Y);
                    }
                    else if (velocity.X < 0)
                    {
                        newPosition = new Vector2(newPosition.X - 1, newPosition.Y);
                    }
                    else
                    {
                        // A stationary event has no direction to check, so it never turns.
                        return;
                    }
                    Entity tempEntity = Level.getTile((int)newPosition.X, (int)newPosition.Y);
                    // A missing or passable floor tile ahead counts as a pit.
                    if (tempEntity == null || tempEntity.CollisionType == CollisionType.Passable)
                    {
                        if (facing == Gameplay.Facing.left)
                        {
                            facing = Gameplay.Facing.right;
                        }
                        else if (facing == Gameplay.Facing.right)
                        {
                            facing = Gameplay.Facing.left;
                        }
                        // Velocity and acceleration are reversed together with facing, so the
                        // event walks away from the ledge straight away.
                        velocity.X *= -1;
                        acceleration.X *= -1;
                    }
                }
            }
        }

        #endregion

        #region Getter & Setters
        /// <summary>
        /// Exposes the warp location stored on this event; SoftReset clears it.
        /// </summary>
        public WarpLocation WarpLocation
        {
            get
            {
                return warpLocation;
            }
            set
            {
                warpLocation = value;
            }
        }

        /// <summary>
        /// Start tile flag, stored for other code; SoftReset sets it to false.
        /// </summary>
        public bool StartTile
        {
            get
            {
                return startTile;
            }
            set
            {
                startTile = value;
            }
        }

        /// <summary>
        /// End tile flag, stored for other code; SoftReset sets it to false.
        /// </summary>
        public bool EndTile
        {
            get
            {
                return endTile;
            }
            set
            {
                endTile = value;
            }
        }

        /// <summary>
        /// Tunnel position value using the Enums.TunnelPosition constants. Activate sets it to End
        /// for the tunnel reverser, and SoftReset sets it to None.
        /// </summary>
        public int InsideTunnel
        {
            get
            {
                return insideTunnel;
            }
            set
            {
                insideTunnel = value;
            }
        }
        #endregion
    }
}
