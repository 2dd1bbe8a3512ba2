using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.GraphicsProcessing;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.LevelProcessing;

namespace BugGame.Collision
{
    public class Entity : AnimatedSprite, Resettable
    {
        #region string constants

        #region entity type names

        protected const string NORMAL = "Normal";
        protected const string BEETLE = "Beetle";
        protected const string GRASSHOPPER = "Grasshopper";
        protected const string BUTTERFLY = "Butterfly";
        protected const string LADYBUG = "426";
        protected const string LADYBUG_SQUASHED = "429";
        protected const string LADYBUG_RAMP_SPLAT = "430";
        protected const string ROLY_POLY = "341";
        protected const string ROLY_POLY_ROLLED_UP = "344";
        protected const string ROLY_POLY_STOPPED = "345";
        protected const string WATER_WALKER = "1956";
        protected const string WATER_WALKER_DEAD = "1962";
        protected const string WATER_WALKER_BOUNCEABLE = "2041";
        protected const string WATER_WALKER_BOUNCEABLE_DEAD = "2047";
        protected const string LADYBUG_WAITER = "2126";
        protected const string LADYBUG_WAITER_SQUASHED = "2129";
        protected const string FLY = "2551";
        protected const string BLANK = "85";
        protected const string SHRINKING_CIRCLE = "1201";
        protected const string LEAF = "2636";
        protected const string RUNNING_BEETLE_WHITE = "RunningBeetleLowWhite";
        protected const string GRASSHOPPER_WHITE = "GrasshopperWhite";
        protected const string STAR = "2806";
        protected const string BREAKABLE_BRICK_CRYSTAL = "4";
        protected const string BREAKABLE_BRICK_MULTICRYSTAL = "5";
        protected const string BREAKABLE_BRICK_BEETLE_HELMET = "6";
        protected const string BREAKABLE_BRICK_GRASSHOPPER_HELMET = "7";
        protected const string BREAKABLE_BRICK_BUTTERFLY_HELMET = "8";
        protected const string UNBREAKABLE_BRICK = "9";
        protected const string VINES_UP = "10";
        protected const string VINES_DOWN = "11";
        protected const string BREAKABLE_BRICK = "87";
        protected const string HOLLOW_BRICK = "94";
        protected const string HOLLOW_BRICK_REVERSER = "95";
        protected const string INVISIBLE_BLOCK = "179";
        protected const string TURNING_BLOCK = "434";
        protected const string DEATH_MANTIS = "DeathMantis";
        protected const string BRICK1 = "Brick1";
        protected const string BRICK2 = "Brick2";
        protected const string BRICK3 = "Brick3";
        protected const string BRICK4 = "Brick4";
        protected const string CRYSTAL = "256";
        protected const string BEETLE_HELMET = "171";
        protected const string GRASSHOPPER_HELMET = "172";
        protected const string BUTTERFLY_HELMET = "173";
        protected const string BEETLE_HELMET_LOST = "174";
        protected const string GRASSHOPPER_HELMET_LOST = "175";
        protected const string BUTTERFLY_HELMET_LOST = "176";
        protected const string BATTERY = "2381";
        protected const string WATER_SPLASH = "1286";
        protected const string TRANSITION_STAR = "TransitionStar";
        protected const string CLASH = "1871";
        protected const string BLOCK_QUESTION = "1";
        protected const string BLOCK_EMPTY = "4";
        protected const string COIN_POPOUT = "5";
        protected const string GRASS = "130";
        protected const string GOOMBA = "515";
        protected const string GOOMBA_SQUASHED = "514";
        protected const string SCORE_100 = "1106";
        protected const string SCORE_50 = "1107";
        protected const string SCORE_1000 = "1108";

        #endregion

        #region timer name constants

        protected const string FORCED_JUMP_TIMER_NAME = "ForceJumpTimer";

        #endregion

        #endregion string constants

        #region Fields

        protected Rectangle hitbox;
        protected Vector2 hitboxOffset;
        CollisionType collisionType;
        protected float previousBottom;
        protected bool movable;
        protected bool active;
        bool visible;
        Level level;
        protected string type;
        protected CollisionHandler localCollisionHandler;
        Dictionary<string, TimerCustom> timers;
        protected Facing facing;
        protected bool forceJump;
        protected MovePath path;
        protected Vector2 prePathPosition;
        protected Vector2 lerpingPosition;
        bool destroyInBounce;

        

        #endregion Fields

        #region Properties

        public Facing Facing
        {
            get { return facing; }
            set { facing = value; }
        }

        public bool ForceJump
        {
            get { return forceJump; }
            set { forceJump = value; }
        }

        public bool DestroyInBounce
        {
            get { return destroyInBounce; }
            set { destroyInBounce = value; }
        }

        #endregion Properties

        #region Methods

        #region constructors

        /// <summary>
        /// Constructs an entity.
        /// </summary>
        /// <param name="position">The position of the entity.</param>
        /// <param name="color">The color override of the entity.</param>
        /// <param name="texture">The texture of the entity.</param>
        /// <param name="rotation">The rotation of the entity.</param>
        /// <param name="origin">The origin of the entity.</param>
        /// <param name="scale">The scale of the entity.</param>
        /// <param name="spriteEffects">The sprite effects of the entity.</param>
        /// <param name="layer">The layer of the entity.</param>
        /// <param name="currentAnimation">The entity's current animation.</param>
        /// <param name="hitbox">The collision hitbox of the entity.</param>
        /// <param name="hitboxOffset">The collision hitbox offset from the position of the entity.</param>
        /// <param name="collisionType">The collision behavior of the entity.</param>
        /// <param name="movable">Whether this entity will correct collisions or not if there are multiple entities involved. Immovable entities will not correct collisions.</param>
        /// <param name="active">Whether the entity will be updated.</param>
        /// <param name="visible">Whether the entity will be visible.</param>
        public Entity(Vector2 position, Color color, Texture2D texture, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects,
            float layer, Animation currentAnimation, Rectangle hitbox, Vector2 hitboxOffset, CollisionType collisionType, bool movable,
            bool active, bool visible, CollisionHandler localCollisionHandler)
            : base(position, color, texture, rotation, origin, scale, spriteEffects, layer, currentAnimation)
        {
            this.hitbox = hitbox;
            this.hitboxOffset = hitboxOffset;
            this.collisionType = collisionType;
            this.movable = movable;
            this.active = active;
            this.previousBottom = 0;
            this.visible = visible;
            this.timers = new Dictionary<string, TimerCustom>();
            // Every entity starts with a forced-jump timer of 96; the shown code only adds it and
            // never reads it, so subclasses may look it up by FORCED_JUMP_TIMER_NAME without
            // checking.
            this.Timers.Add(FORCED_JUMP_TIMER_NAME, new TimerCustom(96));

            this.localCollisionHandler = localCollisionHandler;
        }

        /// <summary>
        /// Constructs an entity.
        /// </summary>
        /// <param name="texture">The texture of the entity.</param>
        public Entity(Texture2D texture)
            : base(Vector2.Zero, texture, Animation.getAnimation("0"))
        {
            // SoftReset runs before the timer dictionary exists; resetAllTimers returns early on a
            // null dictionary, so this order does not throw.
            SoftReset();
            // Creating the dictionary after SoftReset means a later addTimer with the same name
            // throws, since Dictionary.Add rejects duplicate keys.
            this.timers = new Dictionary<string, TimerCustom>();
            this.Timers.Add(FORCED_JUMP_TIMER_NAME, new TimerCustom(96));
        }
        #endregion constructors

        /// <summary>
        /// When the entity is activated...
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="type">Entity Type</param>
        public virtual void Activate(Vector2 position, string type, Level level, Facing facing)
        {
            active = true;
            visible = true;
            movable = false;
            collisionType = CollisionType.Impassable;
            // Activate returns a pooled entity to tile defaults: one tile-sized, solid, immovable
            // hitbox at the given position.
            hitbox = new Rectangle(0, 0, Global.TileSizeX, Global.TileSizeY);
            hitboxOffset = Vector2.Zero;
            this.type = type;
            this.position = position;
            
            // A pooled entity keeps its Animation object, which is switched to the new type
            // instead of replaced.
            if (CurrentAnimation == null)
            {
                CurrentAnimation = Animation.getAnimation(type);
            }
            else
            {
                CurrentAnimation.setAnimation(type);
            }
            this.level = level;

            this.facing = facing;

            this.layer = Global.tileLayer;

            forceJump = false;
            path = null;
            prePathPosition = Vector2.Zero;
            lerpingPosition = Vector2.Zero;
            destroyInBounce = false;

            // Types in the passable list override the solid default and draw on the passable
            // layer; the switch below can still change the layer.
            if (Global.PassableTiles.Contains(type))
            {
                collisionType = CollisionType.Passable;
                this.layer = Global.passableTileLayer;
            }
            switch (type)
            {
                case HOLLOW_BRICK:
                    this.layer = Global.hollowTileLayer;
                    // A hollow brick leaves a blank event at its own position, marked as inside a
                    // tunnel.
                    Event blankEvent = level.spawnEvent(this.position, BLANK);
                    blankEvent.InsideTunnel = Enums.TunnelPosition.Start;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Soft resets this entity.
        /// </summary>
        public override void SoftReset()
        {
            base.SoftReset();
            this.hitbox = new Rectangle();
            this.hitboxOffset = Vector2.Zero;
            this.collisionType = CollisionType.Passable;
            this.movable = false;
            this.active = false;
            this.previousBottom = 0;
            this.visible = false;
            // Timers are reset but kept, so timers added by a subclass survive a soft reset.
            resetAllTimers();
        }

        /// <summary>
        /// Sets up a one-shot bounce: the entity moves up 4 pixels and back to where it started,
        /// growing to 1.1 scale at the top and returning to 1.0.
        /// </summary>
        public static void SetToBounce(Entity entity)
        {
            // Each frame moves a third of the remaining distance to the waypoint; false means the
            // path is dropped after the last waypoint instead of looping.
            entity.Path = new MovePath(0.33f, false);
            List<Vector2> waypoints = new List<Vector2>();
            waypoints.Add(new Vector2(0f, -4f));
            waypoints.Add(new Vector2(0f, 0f));
            entity.Path.Waypoints = waypoints;
            // Waypoints are offsets from PrePathPosition, so it must hold the start position
            // before the first path update.
            entity.PrePathPosition = entity.Position;
            // The lerp starts from the current position; a stale value would make the entity jump.
            entity.LerpingPosition = entity.Position;
            List<Vector2> scales = new List<Vector2>();
            scales.Add(new Vector2(1.1f, 1.1f));
            scales.Add(new Vector2(1f, 1f));
            entity.Path.WaypointScales = scales;
        }

        /// <summary>
        /// In use until soft-reset: an event that only stopped acting (a sleeping waiter, a
        /// knocked-off enemy) is still visible in the level, and the pool must not hand it out.
        /// </summary>
        public override bool isActive()
        {
            return active || visible;
        }

        /// <summary>
        /// Gets and sets the level the event is in.
        /// </summary>
        public Level Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        #region collision reactions

        /// <summary>
        /// What happens when this entity is hit from the left.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public virtual void hitLeft(Entity entity)
        {

        }

        /// <summary>
        /// What happens when this entity is hit from the right.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public virtual void hitRight(Entity entity)
        {

        }

        /// <summary>
        /// What happens when this entity is hit from the top.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public virtual void hitTop(Entity entity)
        {

        }

        /// <summary>
        /// What happens when this entity is hit from the bottom.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public virtual void hitBottom(Entity entity)
        {
        }

        #endregion collision reactions

        #region draw

        /// <summary>
        /// Draws the entity if it is visible.
        /// </summary>
        /// <param name="drawer">The SpriteBatch to draw to.</param>
        public override void Draw(SpriteBatch drawer)
        {
            if (visible)
            {
                base.Draw(drawer);
            }
        }

        #endregion draw

        #region timers

        /// <summary>
        /// Gets and sets the current timers.
        /// </summary>
        public Dictionary<string, TimerCustom> Timers
        {
            get
            {
                return timers;
            }
            set
            {
                timers = value;
            }
        }

        /// <summary>
        /// Adds the Timer to the entity with the given name.
        /// </summary>
        /// <param name="name">Name of the timer.</param>
        /// <param name="timer">The Timer to be added.</param>
        public void addTimer(string name, TimerCustom timer)
        {
            timers.Add(name, timer);
        }

        /// <summary>
        /// Updates the corresponding timer.
        /// </summary>
        /// <param name="name">The timer to update.</param>
        /// <param name="milliseconds">The milliseconds to update by.</param>
        public void updateTimer(string name, int milliseconds)
        {
            TimerCustom timer;
            // A missing name leaves the timer null, so unknown names are ignored here and in the
            // other timer lookups.
            timers.TryGetValue(name, out timer);
            if (timer != null)
            {
                timer.Update(milliseconds);
            }
        }

        /// <summary>
        /// Resets the corresponding timer.
        /// </summary>
        /// <param name="name">The timer to reset.</param>
        public void resetTimer(string name)
        {
            TimerCustom timer;
            timers.TryGetValue(name, out timer);
            if (timer != null)
            {
                timer.Reset();
            }
        }

        /// <summary>
        /// Resets all of the timers.
        /// </summary>
        public void resetAllTimers()
        {
            if (timers == null)
            {
                return;
            }
            // The dictionary can be empty after SetToBounce-free pooling; iterating it is
            // harmless, but a null timer value would throw here.
            foreach (KeyValuePair<string, TimerCustom> entry in timers)
            {
                entry.Value.Reset();
            }
        }

        /// <summary>
        /// Returns the amount of milliseconds the given timer has counted if that timer exists.
        /// Returns 0 if the timer does not exist.
        /// </summary>
        /// <param name="name">The name of the timer.</param>
        /// <returns>Milliseconds completed in the timer.</returns>
        public int millisecondsComplete(string name)
        {
            TimerCustom timer;
            timers.TryGetValue(name, out timer);
            if (timer != null)
            {
                return timer.CurrentMilliseconds;
            }
            return 0;
        }

        /// <summary>
        /// Returns the done state of the given timer if the timer exists.
        /// Returns false if the timer does not exist.
        /// </summary>
        /// <param name="name">The name of the timer.</param>
        /// <returns>Whether the timer is done.</returns>
        public bool isTimerDone(string name)
        {
            TimerCustom timer;
            timers.TryGetValue(name, out timer);
            if (timer != null)
            {
                return timer.Done;
            }
            return false;
        }

        #endregion timers

        #region IO

        /// <summary>
        /// Gets and sets the collision properties of this entity.
        /// </summary>
        public CollisionType CollisionType
        {
            get { return collisionType; }
            set { collisionType = value; }
        }

        /// <summary>
        /// Gets and sets the previous bottom of the entity.
        /// </summary>
        public float PreviousBottom
        {
            get { return previousBottom; }
            set { previousBottom = value; }
        }

        /// <summary>
        /// Gets and sets a value that indicates if this entity will move when it is hit.
        /// </summary>
        public bool Movable
        {
            get { return movable; }
            set { movable = value; }
        }

        /// <summary>
        /// Gets and sets whether entity is active.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// Gets and sets whether entity is visible.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Gets and sets the type of the entity.
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Returns the hitbox of this entity in world coordinates.
        /// </summary>
        /// <returns>The hitbox of this entity in world coordinates.</returns>
        public Rectangle HitboxWorld()
        {
            // I don't think I need this anymore, since the entities are already at their rounded positions, but its cheap to get a round() from float to int so I'll keep it
            if (spriteEffects == SpriteEffects.None)
            {
                int posX = (int)Math.Round(Position.X) + (int)hitboxOffset.X;
                int posY = (int)Math.Round(Position.Y) + (int)hitboxOffset.Y;
                return new Rectangle(posX, posY, hitbox.Width, hitbox.Height);
            }
            // When flipped, the offset is mirrored across the sprite's source width. Example:
            // width 24, offset X 2, hitbox width 16 gives X = position.X + 24 - 2 - 16 =
            // position.X + 6.
            if (spriteEffects == SpriteEffects.FlipHorizontally)
            {
                return new Rectangle((int)position.X + sourceRectangle.Width - (int)hitboxOffset.X - hitbox.Width, (int)position.Y + (int)hitboxOffset.Y, hitbox.Width, hitbox.Height);
            }
            // Any sprite effect other than none or a horizontal flip, such as a vertical flip,
            // throws here.
            throw new Exception("Something went horribly wrong in Entity.hitboxWorld :(");
        }

        public override void Update(GameTime gameTime)
        {
            if (path != null)
            {
                updatePath(gameTime);
                // Path is checked again because updatePath may have set it to null when the last
                // waypoint was passed.
                if (destroyInBounce && path != null && path.Index > 0)
                {
                    // A bounce that destroys the entity makes it passable once it has passed the
                    // first waypoint, so it stops blocking on the way back down.
                    this.CollisionType = CollisionType.Passable;
                }
            }
            base.Update(gameTime);
            // Flipping follows facing after the base update; the down facing keeps the current
            // flip.
            switch (facing)
            {
                case Facing.right:
                    spriteEffects = SpriteEffects.None;
                    break;

                case Facing.left:
                    spriteEffects = SpriteEffects.FlipHorizontally;
                    break;

                case Facing.down:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Steps the entity along the current path
        /// </summary>
        private void updatePath(GameTime gameTime)
        {
            // The end is checked before Waypoints is indexed; running past the last waypoint
            // either wraps the path or ends it.
            if (path.Index >= path.Waypoints.Count)
            {
                if (path.Looped)
                {
                    path.Index = 0;
                }
                else
                {
                    path = null;
                }
                return;
            }
            // The exact comparison works only because position is rounded to whole pixels below. A
            // waypoint must lie on whole pixels, or it is never reached.
            if (position == (prePathPosition + path.Waypoints[path.Index]))
            {
                path.Index++;
            }
            else
            {
                // The float lerp value is kept apart from the rounded position, so small steps
                // still add up. Example: at speed 0.33 from 0 to -4, it moves to -1.32 (drawn at
                // -1), then -2.20 (drawn at -2).
                lerpingPosition = Vector2.Lerp(lerpingPosition, (prePathPosition + path.Waypoints[path.Index]), path.Speed);
                position = lerpingPosition;
                // This overwrites the assignment above; only the rounded value remains as the
                // position.
                position = new Vector2((float)Math.Round(lerpingPosition.X), (float)Math.Round(lerpingPosition.Y));

            }
            if (path.WaypointScales != null && path.Index < path.Waypoints.Count)
            {
                // The origin moves while scaling, so the sprite grows around that point instead of
                // its top-left corner; it returns to zero once the scales end.
                origin = new Vector2(12, 24);
                scale = path.WaypointScales[path.Index];
            }
            else
            {
                origin = Vector2.Zero;
            }
        }

        /// <summary>
        /// Gets and sets the MovePath for this entity.
        /// </summary>
        public MovePath Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        /// <summary>
        /// Gets and sets the lerping position for this entity.
        /// </summary>
        public Vector2 LerpingPosition
        {
            get
            {
                return lerpingPosition;
            }
            set
            {
                lerpingPosition = value;
            }
        }

        /// <summary>
        /// Gets and sets the preposition for this entity.
        /// </summary>
        public Vector2 PrePathPosition
        {
            get
            {
                return prePathPosition;
            }
            set
            {
                prePathPosition = value;
            }
        }

        protected void spawnBricks(Vector2 upperLeftSpawnPosition)
        {
            // Four quarter pieces are spawned at 12-pixel offsets, one per corner of the brick.
            ScreenManagerGroup.ScreenManager.audioManager.PlaySound("brickbreak");

            Vector2 topRight = new Vector2(upperLeftSpawnPosition.X + 12, upperLeftSpawnPosition.Y);
            Vector2 bottomLeft = new Vector2(upperLeftSpawnPosition.X, upperLeftSpawnPosition.Y + 12);
            Vector2 bottomRight = new Vector2(upperLeftSpawnPosition.X + 12, upperLeftSpawnPosition.Y + 12);
            this.Level.spawnEvent(upperLeftSpawnPosition, BRICK1);
            this.Level.spawnEvent(topRight, BRICK2);
            this.Level.spawnEvent(bottomLeft, BRICK3);
            this.Level.spawnEvent(bottomRight, BRICK4);
        }

        protected void changeEntityAndSpawn(Entity entity, string newType, Vector2 newPosition, string spawn)
        {
            // This changes the given entity, but the spawn goes into this entity's level.
            entity.Type = newType;
            entity.SwitchAnimation(newType);
            this.Level.spawnJumpingEvent(newPosition, spawn);
        }
        #endregion

        #endregion Methods
    }
}
