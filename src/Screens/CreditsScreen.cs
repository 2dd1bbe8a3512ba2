/*
 * Shows a credits page with a single OK entry that closes the screen through the inherited cancel
 * handler. Draw lets MenuScreen draw its entry and then draws two credit text blocks. That sprite
 * batch is scaled by Global.CameraScale, so the text positions are in unscaled units.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.ScreenManagerGroup;
using BugGame.Common;

namespace BugGame.Screens
{
    class CreditsScreen:MenuScreen
    {
        public CreditsScreen() :base("")
        {
            // Dividing by Global.CameraScale gives half the screen size in unscaled units. With
            // width 800 and scale 2, x is 200, which a scale of 2 maps back to 400.
            MenuEntry okMenuEntry = new MenuEntry("OK", new Vector2(Global.ScreenWidth / 2 / Global.CameraScale.X, Global.ScreenHeight / 2 / Global.CameraScale.Y));
            // OnCancel is inherited from MenuScreen, so choosing OK acts like backing out of the
            // menu.
            okMenuEntry.Selected += OnCancel;
            MenuEntries.Add(okMenuEntry);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            // The clear runs before base.Draw, so the OK entry the base class draws stays on the
            // white page.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.White, 0, 0);
            base.Draw(gameTime);
            SpriteBatch sb = ScreenManager.SpriteBatch;
            // Only the scale term has an effect; the zero translations and zero rotation are
            // identity, so text coordinates are multiplied by CameraScale.
            Matrix translationMatrix = Matrix.Identity * Matrix.CreateTranslation(0, 0, 0) * Matrix.CreateRotationZ(0) * Matrix.CreateTranslation(0, 0, 0) * Matrix.CreateScale(new Vector3(Global.CameraScale.X, Global.CameraScale.Y, 1f));
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, translationMatrix);
            
            // Deferred sorting draws the strings in call order. The embedded newlines stack each
            // block's lines below its starting position.
            sb.DrawString(ScreenManager.Font,"Music & Sound Effects: \n Jordan \"echo\" Blake -\n http://composer.example", new Vector2(80, 100), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1f);
            sb.DrawString(ScreenManager.Font, "Graphics, code, etc. : \n Alex Turner - \n http://developer.example", new Vector2(80, 170), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1f);
            sb.End();

        }
        }
    }
