/*
 * Plays a named animation for a set time, then adds a BackgroundScreen and MainMenuScreen and
 * removes itself. The constructor only stores the name and timer length. The AnimatedSprite is
 * built in LoadContent, where ScreenManager's sprite sheet is read, so Update and Draw depend on
 * LoadContent having run. Each Update advances the wait timer and the animation by the elapsed
 * game time.
 */
using System;
using BugGame.ScreenManagerGroup;
using BugGame.GraphicsProcessing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.Screens;
using BugGame.Common;

namespace BugGame
{
    public class SplashScreen : GameScreen
    {
        AnimatedSprite animation;
        TimerCustom waitTimer;
        string animationName;
        public SplashScreen(string animationName,int timerLength)
        {
            // Update feeds this timer elapsed milliseconds, so timerLength is counted in those.
            waitTimer = new TimerCustom(timerLength);
            this.animationName = animationName;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void LoadContent()
        {
            base.LoadContent();
            // Animation.getAnimation falls back to a one-frame animation named animationName when
            // Global.animationDictionary has no entry for it.
            animation = new AnimatedSprite(Vector2.Zero, Color.White, ScreenManager.SpriteSheet, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 1, Animation.getAnimation(animationName));
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // ElapsedGameTime.Milliseconds is only the millisecond component of the TimeSpan. A
            // step of 1.2 seconds therefore adds 200, not 1200.
            waitTimer.Update(gameTime.ElapsedGameTime.Milliseconds);
            animation.Update(gameTime);
            if (waitTimer.Done)
            {
                ScreenManager.AddScreen(new BackgroundScreen());
                ScreenManager.AddScreen(new MainMenuScreen());
                ScreenManager.RemoveScreen(this);
            }
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();
            sb.DrawString(ScreenManager.Font, "why is this blurry", Vector2.Zero, Color.White);
            sb.End();
            // The scale by Global.CameraScale with point sampling enlarges the sprite without
            // smoothing its pixels. NonPremultiplied blending reads the sheet's alpha as straight
            // alpha.
            Matrix translationMatrix = Matrix.Identity * Matrix.CreateTranslation(0, 0, 0) * Matrix.CreateRotationZ(0) * Matrix.CreateTranslation(0, 0, 0) * Matrix.CreateScale(new Vector3(Global.CameraScale.X, Global.CameraScale.Y, 1f));
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, translationMatrix);
            animation.Draw(sb);
            sb.End();

            sb.Begin();
            sb.End();
        }
    }
}
