using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BugGame.GraphicsProcessing
{
    /// <summary>
    /// A sprite whose source rectangle comes from an Animation, with an optional spin and shrink
    /// applied every update.
    /// </summary>
    public class AnimatedSprite : Sprite
    {
        #region Fields
        private Animation currentAnimation;
        private float rotateAmount;
        private Vector2 shrinkAmount;

        /// <summary>
        /// Where the sprite is heading, for code that moves it toward a point.
        /// </summary>
        public Vector2 destination;
        #endregion

        public AnimatedSprite(Vector2 position, Color color, Texture2D texture, float rotation, Vector2 origin, Vector2 scale,
            SpriteEffects spriteEffects, float layer, Animation currentAnimation)
            : base(position, color, texture, currentAnimation.SourceRectangle, rotation, origin, scale, spriteEffects, layer)
        {
            this.currentAnimation = currentAnimation;
        }

        public AnimatedSprite(Vector2 position, Texture2D texture, Animation currentAnimation)
            : this(position, Color.White, texture, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f, currentAnimation)
        {
        }

        #region Properties
        public Animation CurrentAnimation
        {
            get { return currentAnimation; }
            set { currentAnimation = value; }
        }

        /// <summary>
        /// Added to the rotation on every update.
        /// </summary>
        public float RotateAmount
        {
            get { return rotateAmount; }
            set { rotateAmount = value; }
        }

        /// <summary>
        /// Taken off the scale on every update.
        /// </summary>
        public Vector2 ShrinkAmount
        {
            get { return shrinkAmount; }
            set { shrinkAmount = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Changes the animation only when the name differs, so calling it every frame does not
        /// restart the animation.
        /// </summary>
        public void SwitchAnimation(string name)
        {
            if (currentAnimation.Name != name)
            {
                currentAnimation.setAnimation(name);
                sourceRectangle = currentAnimation.SourceRectangle;
            }
        }

        public override void Update(GameTime gameTime)
        {
            currentAnimation.Update(gameTime.ElapsedGameTime.Milliseconds);
            sourceRectangle = currentAnimation.SourceRectangle;
            rotation += rotateAmount;
            scale -= shrinkAmount;
        }

        /// <summary>
        /// Back to an untransformed white sprite, so a pooled object is handed out clean.
        /// </summary>
        public override void SoftReset()
        {
            base.SoftReset();
            scale = Vector2.One;
            rotation = 0f;
            origin = Vector2.Zero;
            rotateAmount = 0f;
            shrinkAmount = Vector2.Zero;
            color = Color.White;
            spriteEffects = SpriteEffects.None;
        }
        #endregion
    }
}
