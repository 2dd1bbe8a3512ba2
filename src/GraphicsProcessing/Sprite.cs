/*
 * Holds every argument of SpriteBatch's full Draw overload as protected fields and passes them
 * unchanged on each Draw, so subclasses such as AnimatedSprite change the look by writing the
 * fields directly. Update and SoftReset do nothing here, and isActive always returns true; they
 * are hooks for subclasses. AnimatedSprite's SoftReset calls this one before it resets its own
 * transform. Rotation has no property here, so only subclasses change it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BugGame.GraphicsProcessing
{
    /// <summary>
    /// One region of a texture drawn with every SpriteBatch setting it keeps.
    /// </summary>
    public class Sprite
    {
        #region Fields
        protected Vector2 position;
        protected Color color;
        protected Texture2D texture;
        protected Rectangle sourceRectangle;
        /// <summary>
        /// In radians, as SpriteBatch.Draw takes it.
        /// </summary>
        protected float rotation;
        /// <summary>
        /// In pixels of the source rectangle; rotation and scale pivot around it, so a 16 by 16
        /// frame with origin (8, 8) is centred on position.
        /// </summary>
        protected Vector2 origin;
        protected Vector2 scale;
        protected SpriteEffects spriteEffects;
        /// <summary>
        /// Layer depth from 0 to 1; it orders drawing only when the batch sorts by depth.
        /// </summary>
        protected float layer;
        #endregion

        /// <summary>
        /// Sets the fields directly, so no overridden property runs before a subclass is built.
        /// </summary>
        public Sprite(Vector2 position, Color color, Texture2D texture, Rectangle sourceRectangle, float rotation, Vector2 origin, Vector2 scale,
            SpriteEffects spriteEffects, float layer)
        {
            this.position = position;
            this.color = color;
            this.texture = texture;
            this.sourceRectangle = sourceRectangle;
            this.rotation = rotation;
            this.origin = origin;
            this.scale = scale;
            this.spriteEffects = spriteEffects;
            this.layer = layer;
        }

        #region Properties
        public virtual Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Rectangle SourceRectangle
        {
            get { return sourceRectangle; }
            set { sourceRectangle = value; }
        }

        public Vector2 Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        public Vector2 Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        public SpriteEffects SpriteEffectsRef
        {
            get { return spriteEffects; }
            set { spriteEffects = value; }
        }
        #endregion

        #region Methods
        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Must be called between the batch's Begin and End.
            spriteBatch.Draw(texture, position, sourceRectangle, color, rotation, origin, scale, spriteEffects, layer);
        }

        public virtual void SoftReset()
        {
        }

        public virtual bool isActive()
        {
            return true;
        }
        #endregion
    }
}
