/*
 * Shows a black screen with the player's walking animation and lives count for four seconds, then
 * loads the target stage into the shared level and closes itself. Construction already resets the
 * camera and stops all sounds, before the screen is added. Update and Draw both choose the sprite
 * and label positions from the player's type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.GraphicsProcessing;
using BugGame.Common;
using BugGame.LevelProcessing;
using BugGame.Gameplay.Effects;
using BugGame.ScreenManagerGroup;

namespace BugGame.Screens
{
    public class LevelChangeTransitionScreen : GameScreen
    {
        AnimatedSprite characterWalking;
        Texture2D tilesheet;
        TimerCustom waitTimer;
        Level level;
        WarpLocation warpLocation;
        Camera camera;
        public LevelChangeTransitionScreen(Level level, WarpLocation warpLocation, Camera camera)
        {
            this.camera = camera;
            this.level = level;
            this.warpLocation = warpLocation;
            // Four-second wait, in milliseconds, before the stage is switched.
            waitTimer = new TimerCustom(4 * 1000);
            camera.Reset();
            ScreenManager.audioManager.StopAllSounds();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            tilesheet = ScreenManager.SpriteSheet;
            // The animation name is "Walking" plus the player's type, so each type needs a
            // matching animation. The type is read once, when content loads.
            characterWalking = new AnimatedSprite(new Vector2(300, 180), Color.White, tilesheet, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f, Animation.getAnimation("Walking" + level.Player.Type));
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            waitTimer.Update(gameTime.ElapsedGameTime.Milliseconds);
            characterWalking.Update(gameTime);
            // Normal, empty or null types use y 180. Other types sit 24 units higher, at 156.
            if (level.Player.Type == null || level.Player.Type == "" || level.Player.Type == "Normal")
            {
                characterWalking.Position = new Vector2(300, 180);
            } else
            {
                characterWalking.Position = new Vector2(300, 156);
            }
            
            if (waitTimer.Done)
            {
                waitTimer.Reset();

                // GameplayScreen treats a non-null EndTile or Battery as part of an ending
                // sequence, so both are cleared before the new stage is set.
                level.Player.EndTile = null;
                level.Player.Battery = null;
                level.setStage(warpLocation);
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Clears to black after the base draw, then draws with the same camera transform as
            // GameplayScreen, using the camera that was reset in the constructor.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Matrix Transform = Matrix.Identity *
                                   Matrix.CreateTranslation(-camera.offSet.X, -camera.offSet.Y, 0) *
                                   Matrix.CreateRotationZ(0) *
                                   Matrix.CreateTranslation(0, 0, 0) *
                                   Matrix.CreateScale(new Vector3(camera.Scale.X, camera.Scale.Y, 1));
                spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Transform);

                characterWalking.Draw(spriteBatch);
            // The text offsets of 6 and 30 match the two sprite positions, so the lives label
            // lands at y 186 in both cases: 180 + 6 and 156 + 30.
            if (level.Player.Type == null || level.Player.Type == "" || level.Player.Type == "Normal")
            {
                spriteBatch.DrawString(ScreenManager.Font, "X " + level.Player.LivesString, new Vector2(characterWalking.Position.X + 35, characterWalking.Position.Y + 6), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            } else
            {
                spriteBatch.DrawString(ScreenManager.Font, "X " + level.Player.LivesString, new Vector2(characterWalking.Position.X + 35, characterWalking.Position.Y + 30), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }        
                spriteBatch.End();
        }
    }
}
