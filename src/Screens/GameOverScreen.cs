/*
 * Shows a game-over message with one OK entry. Constructing it resets the given camera, stops all
 * sounds through the audio manager and starts the game-over sound. Selecting OK exits this screen
 * and passes a new BackgroundScreen and MainMenuScreen to LoadingScreen.Load. Draw lets MenuScreen
 * draw the entry, then draws the message through the camera's offset and scale.
 */
using System;
using Microsoft.Xna.Framework;
using BugGame.Common;
using Microsoft.Xna.Framework.Graphics;
using BugGame.ScreenManagerGroup;
using BugGame.GraphicsProcessing;

namespace BugGame.Screens
{
    class GameOverScreen:MenuScreen
    {
        Camera camera;
        string gameOverText = "GAME OVER. \nTRY AGAIN?";

        public GameOverScreen(Camera camera):base("")
        {
            this.camera = camera;
            // The reset happens before Draw reads camera.offSet and camera.Scale. The message is
            // therefore placed for the reset camera rather than wherever gameplay left it.
            camera.Reset();
            MenuEntry okMenuEntry = new MenuEntry("OK", new Vector2(300, 200));
            okMenuEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(okMenuEntry_Selected);
            MenuEntries.Add(okMenuEntry);
            SetMenuEntryText();
            ScreenManager.audioManager.StopAllSounds();
            ScreenManager.audioManager.PlaySound("princess mayonnaise");
        }

        /// <summary>
        /// Event handler for when the OK menu entry is selected.
        /// </summary>
        void okMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            LoadingScreen.Load(ScreenManager, false,null,
                new BackgroundScreen(), new MainMenuScreen());
        }

        void SetMenuEntryText()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch sb = ScreenManager.SpriteBatch;
            // The text is moved by the negated camera offset and then scaled; the rotation and
            // middle translation are identity. For example, offset (10, 0) and scale 2 put text x
            // 250 at (250 - 10) * 2 = 480.
            Matrix translationMatrix = Matrix.Identity * Matrix.CreateTranslation(-camera.offSet.X, -camera.offSet.Y, 0) * Matrix.CreateRotationZ(0) * Matrix.CreateTranslation(0, 0, 0) * Matrix.CreateScale(new Vector3(camera.Scale.X, camera.Scale.Y, 1f));
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, translationMatrix);
            // Position (250, 50) is in camera space, so it passes through the offset and scale
            // above before reaching the screen.
            sb.DrawString(ScreenManager.Font, gameOverText,new Vector2(250,50),Color.White);
            sb.End();
        }
    }
}
