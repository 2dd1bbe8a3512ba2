using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.GraphicsProcessing;
using BugGame.Common;
using BugGame.Collision;

namespace BugGame.Physics
{
    public class PhysicsEntity : Entity, Resettable
    {
        #region string constants

        #region timer name constants

        protected const string HIT_INVINCIBLE_TIMER = "HitInvincibleTimer";

        #endregion

        #endregion

        #region Fields

        protected Vector2 velocity;
        protected Vector2 acceleration;
        protected Vector2 drag;
        protected Vector2 maxVelocity;
        protected bool isOnSomething;

        Vector2 previousVelocity;
        
        #endregion Fields

        #region Properties

        public bool IsOnSomething
        {
            get { return isOnSomething; }
            set { isOnSomething = value; }
        }

        public Vector2 MaxVelocity
        {
            get { return maxVelocity; }
            set { maxVelocity = value; }
        }

        public Vector2 Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; }
        }

        #endregion Properties

        #region Methods

        #region constructors

        /// <summary>
        /// Constructs a PhysicsEntity.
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
        /// <param name="velocity">The velocity of the entity.</param>
        /// <param name="acceleration">The acceleration of the entity.</param>
        /// <param name="drag">The drag of the entity.</param>
        /// <param name="maxVelocity">The maximum velocity of the entity.</param>
        public PhysicsEntity(Vector2 position, Color color, Texture2D texture, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects,
            float layer, Animation currentAnimation, Rectangle hitbox, Vector2 hitboxOffset, CollisionType collisionType, bool movable,
            bool active, bool visible, Vector2 velocity, Vector2 acceleration, Vector2 drag, Vector2 maxVelocity, CollisionHandler localCollisionHandler)
            : base (position, color, texture, rotation, origin, scale, spriteEffects, layer, currentAnimation, hitbox, hitboxOffset, collisionType, movable, active, visible, localCollisionHandler)
        {
            this.velocity = velocity;
            this.acceleration = acceleration;
            this.drag = drag;
            this.maxVelocity = maxVelocity;
            
            Timers.Add(HIT_INVINCIBLE_TIMER, new TimerCustom(2000));
            
            // The invincibility timer starts complete, so a new entity is not invincible.
            Timers[HIT_INVINCIBLE_TIMER].ForceComplete();
        }

        /// <summary>
        /// Constructs an entity.
        /// </summary>
        /// <param name="texture">The texture of the entity.</param>
        public PhysicsEntity(Texture2D texture)
            : base(texture)
        {
            // PhysicsEntity(Texture2D) never adds the invincibility timer, so name lookups on it
            // find nothing.
            SoftReset();
        }

        #endregion constructors

        #region collision reactions

        /// <summary>
        /// What happens when this entity is hit from the top.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public override void hitTop(Entity entity)
        {
            base.hitTop(entity);

            // A top or bottom hit only clears the vertical speed, and a side hit only the
            // horizontal speed; the other part of the velocity is kept.
            velocity.Y = 0;
        }

        /// <summary>
        /// What happens when this entity is hit from the bottom.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public override void hitBottom(Entity entity)
        {
            base.hitBottom(entity);

            // Whatever clears isOnSomething is elsewhere; it is only set here.
            isOnSomething = true;
            velocity.Y = 0;
        }

        /// <summary>
        /// What happens when this entity is hit from the right.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public override void hitRight(Entity entity)
        {
            base.hitRight(entity);

            velocity.X = 0;
        }

        /// <summary>
        /// What happens when this entity is hit from the left.
        /// </summary>
        /// <param name="entity">The entity creating the hit.</param>
        public override void hitLeft(Entity entity)
        {
            base.hitLeft(entity);

            velocity.X = 0;
        }

        #endregion collision reactions

        #region IO

        /// <summary>
        /// Gets and sets the velocity of this entity.
        /// </summary>
        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Soft resets this entity.
        /// </summary>
        public override void SoftReset()
        {
            base.SoftReset();
            this.velocity = Vector2.Zero;
            this.acceleration = Vector2.Zero;
            this.drag = Vector2.Zero;
            this.maxVelocity = Vector2.Zero;
        }

        #endregion IO

        #region update

        /// <summary>
        /// Updates this entity.
        /// </summary>
        /// <param name="gameTime">Contains information about the time that has passed in both real world time and game time since the last update.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // PreviousVelocity holds the velocity from before this frame's physics step, after any
            // path movement and collision response.
            previousVelocity = velocity;
            updatePhysics(gameTime);
        }

        /// <summary>
        /// Moves the entity based off the velocity.
        /// Updates velocity based off of its given variables.
        /// </summary>
        /// <param name="gameTime">Contains information about the time that has passed in both real world time and game time since the last update.</param>
        public void updatePhysics(GameTime gameTime)
        {
            float elapsedTimeInSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Each axis is computed on its own, so drag and the speed limit apply per axis and not
            // to the total speed.
            velocity.X = computeVelocity(velocity.X, acceleration.X, drag.X, maxVelocity.X, elapsedTimeInSeconds);
            velocity.Y = computeVelocity(velocity.Y, acceleration.Y, drag.Y, maxVelocity.Y, elapsedTimeInSeconds);

            position.X += velocity.X * elapsedTimeInSeconds;
            position.Y += velocity.Y * elapsedTimeInSeconds;
            // Position is rounded to whole pixels every frame, so a speed under half a pixel per
            // frame never moves the entity. Example: 20 px/s at 60 fps is 0.33 px and rounds back
            // to the start.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));
        }

        #endregion update

        /// <summary>
        /// Gets and sets the previous velocity.
        /// </summary>
        public Vector2 PreviousVelocity
        {
            get { return previousVelocity; }
            set { previousVelocity = value; }
        }

        /// <summary>
        /// Computes the new velocity based off previous velocity, drag, acceleration, and maximum velocity.
        /// </summary>
        /// <param name="Velocity">The velocity.</param>
        /// <param name="Acceleration">The acceleration.</param>
        /// <param name="Drag">The drag.</param>
        /// <param name="Max">The maximum velocity.</param>
        /// <param name="elapsedTimeInSeconds">The time elapsed in seconds.</param>
        /// <returns>The new velocity.</returns>
        public static float computeVelocity(float Velocity, float Acceleration, float Drag, float Max, float elapsedTimeInSeconds)
        {
            // Drag applies only when acceleration is zero. It moves the velocity toward zero
            // without passing it. Example: velocity 5, drag 600, dt 1/60 gives a step of 10, so
            // the velocity becomes 0.
            if (Acceleration != 0)
            {
                Velocity += Acceleration * elapsedTimeInSeconds;
            }
            else if (Drag != 0)
            {
                float dragStep = Drag * elapsedTimeInSeconds;
                if ((Velocity - dragStep) > 0)
                {
                    Velocity = Velocity - dragStep;
                }
                else if ((Velocity + dragStep) < 0)
                {
                    Velocity = Velocity + dragStep;
                }
                else
                {
                    Velocity = 0;
                }
            }
            // A maximum of exactly 10000 turns off the limit. A maximum of 0 stops all motion on
            // that axis.
            if ((Velocity != 0) && (Max != 10000))
            {
                if (Velocity > Max)
                {
                    Velocity = Max;
                }
                else if (Velocity < -Max)
                {
                    Velocity = -Max;
                }
            }
            return Velocity;
        }

        protected void upPlayerPoints(int points)
        {
            Level.Player.Score += points;
            // Only 50 and 100 points spawn a score pop-up; any other amount is added silently.
            switch (points)
            {
                case 50:
                    Level.spawnEvent(this.position, SCORE_50);
                    break;
                case 100:
                    Level.spawnEvent(this.position, SCORE_100);
                    break;
                default:
                    break;
            }
            // The score is shown padded to 7 digits, for example 1234 becomes "0001234"; larger
            // scores are not cut.
            Level.Player.ScoreString = Level.Player.Score.ToString().PadLeft(7, '0');
        }

        #endregion Methods
    }
}
