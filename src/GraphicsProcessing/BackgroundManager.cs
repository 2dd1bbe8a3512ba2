/*
 * Builds and scrolls a parallax backdrop from regions of one texture, held as a single ordered
 * list of 31 sprites. The constructor fills fixed index ranges, one per layer, each with its own
 * depth value. Update relies on those indices: it pins the first background row, moves three tiled
 * layers at different fractions of a base X position, and wraps tiles that fall outside the view.
 * The view rectangle comes from Camera's static viewPort, so it reflects whatever camera state was
 * last stored. Draw emits every sprite in list order, then stretches the last one across a wide
 * strip.
 */
using System.Collections.Generic;
using BugGame.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace BugGame.GraphicsProcessing {
    public class BackgroundManager {
        /// <summary>
        /// Index ranges carry meaning: 0-3 foreground, 4-12 first background row, 13-17, 18-23 and
        /// 24-29 scrolling layers, and 30 the bottom strip. Reordering or removing entries breaks
        /// both Update and Draw.
        /// </summary>
        private List<Sprite> sprites;
        private int screenWidth;
        /// <summary>
        /// View area in world units: Camera's left and top, with the screen size divided by the
        /// camera scale. It is rebuilt on each Update.
        /// </summary>
        private Rectangle viewPort;
        /// <summary>
        /// Holds the list's last entry and is reassigned on every Draw call.
        /// </summary>
        private Sprite backSprite;

        /// <summary>
        /// Each string selects a source rectangle in texture through Frame.getRectangle. The final
        /// depth argument drops by roughly a factor of ten per layer, from 0.01 down to
        /// 0.000000015, with the foreground at 0.
        /// </summary>
        public BackgroundManager(Texture2D texture, string foreground1, string background1, string background2, string background3, string background4, string subBackground1, string subBackground2) {
            screenWidth = (int)(Global.ScreenWidth /Global.CameraScale.X);
            sprites = new List<Sprite>();

            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle(foreground1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f));    
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle(foreground1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f));
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle(foreground1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f));
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle(foreground1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f));
         
            // Nine tiles spaced 160 apart from -640 to 640. Update restores exactly these
            // positions every frame.
            sprites.Add(new Sprite(new Vector2(-640, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(-480, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(-320, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(-160, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(0, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(160, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(320, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(480, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));
            sprites.Add(new Sprite(new Vector2(640, 0), Color.White, texture, Frame.getRectangle(background1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.01f)));

            // Only the Y of 0 lasts here, because the first Update overwrites every X in this
            // range.
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle( background2), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.00001f)));  
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle( background2), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.00001f)));
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle( background2), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.00001f)));
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle( background2), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.00001f)));
            sprites.Add(new Sprite(Vector2.Zero, Color.White, texture, Frame.getRectangle( background2), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.00001f)));

            // The Y offset of -100 persists, because Update rewrites only X.
            sprites.Add(new Sprite(new Vector2(0, -100), Color.White, texture, Frame.getRectangle(background3), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000001f)));
            sprites.Add(new Sprite(new Vector2(0, -100), Color.White, texture, Frame.getRectangle(background3), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000001f)));
            sprites.Add(new Sprite(new Vector2(0, -100), Color.White, texture, Frame.getRectangle(background3), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000001f)));
            sprites.Add(new Sprite(new Vector2(0, -100), Color.White, texture, Frame.getRectangle(background3), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000001f)));
            sprites.Add(new Sprite(new Vector2(0, -100), Color.White, texture, Frame.getRectangle(background3), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000001f)));
            sprites.Add(new Sprite(new Vector2(0, -100), Color.White, texture, Frame.getRectangle(background3), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000001f)));

            // The Y offset of -140 persists in the same way.
            sprites.Add(new Sprite(new Vector2(0, -140), Color.White, texture, Frame.getRectangle(background4), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.0000001f)));
            sprites.Add(new Sprite(new Vector2(0, -140), Color.White, texture, Frame.getRectangle(background4), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.0000001f)));
            sprites.Add(new Sprite(new Vector2(0, -140), Color.White, texture, Frame.getRectangle(background4), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.0000001f)));
            sprites.Add(new Sprite(new Vector2(0, -140), Color.White, texture, Frame.getRectangle(background4), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.0000001f)));
            sprites.Add(new Sprite(new Vector2(0, -140), Color.White, texture, Frame.getRectangle(background4), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.0000001f)));
            sprites.Add(new Sprite(new Vector2(0, -140), Color.White, texture, Frame.getRectangle(background4), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.0000001f)));

            // The single entry at index 30, which Draw also stretches to 4000 pixels wide.
            sprites.Add(new Sprite(new Vector2(0, 150), Color.White, texture, Frame.getRectangle(subBackground1), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, (0.000000015f)));
        }

        public void Update(GameTime gameTime, Vector2 basePosition) {
            // Left and Top come from Camera, which stores the absolute values of its whole-pixel
            // offset.
            viewPort = new Rectangle(Camera.viewPort.Left, Camera.viewPort.Top, 
                (int)(Global.ScreenWidth / Global.CameraScale.X), (int)(Global.ScreenHeight / Global.CameraScale.Y));

            // Every frame holds sprites 4-12 at the constructor's spacing, 160 apart from -640.
            for (int a = 4; a < 13; a++) {
                sprites[a].Position = new Vector2(-640 + (a - 4) * 160, sprites[a].Position.Y);
            }
           
            // Five tiles 200 apart span 800, the same distance used to wrap them, so a wrapped
            // tile lands one full ring-length along.
            for (int a = 13; a < 18; a++) {
                // For example, with basePosition.X = 1000, tile 13 starts at 200 and tile 17 at
                // 1000.
                sprites[a].Position = new Vector2(basePosition.X / 5 + (a - 13) * 200, sprites[a].Position.Y);
                // The visibility test uses the source rectangle's size at the tile's position.
                // Tiles already overlapping the view keep their computed place.
                if (!viewPort.Intersects(new Rectangle((int)sprites[a].Position.X, (int)sprites[a].Position.Y, sprites[a].SourceRectangle.Width, sprites[a].SourceRectangle.Height))) {
                    if (viewPort.Left > sprites[a].Position.X) {
                        // Adds 800 until X plus a 48-pixel margin reaches the view's left edge.
                        // With X 200 and Left 1500, X steps to 1000, then 1800, and stops because
                        // 1848 is past 1500.
                        while (viewPort.Left > sprites[a].Position.X + 16 * 3)
                            sprites[a].Position = new Vector2(sprites[a].Position.X + 800, sprites[a].Position.Y);

                    } else {
                        // A tile right of the view moves back one 800 step only. Because X is
                        // recomputed from basePosition every frame, no shift carries over between
                        // frames.
                        sprites[a].Position = new Vector2(sprites[a].Position.X - 800, sprites[a].Position.Y);
                    }
                }
            }


            // Six tiles 133 apart span 798, close to the 800 wrap step. Wrapping follows the same
            // rules as the layer above.
            for (int a = 18; a < 24; a++) {
              
                // Scrolls at 1/3.3 of basePosition.X, faster than the layer above, with tiles 133
                // apart.
                sprites[a].Position = new Vector2(basePosition.X / 3.3f + (a - 18) * 133, sprites[a].Position.Y);
                if (!viewPort.Intersects(new Rectangle((int)sprites[a].Position.X, (int)sprites[a].Position.Y, sprites[a].SourceRectangle.Width, sprites[a].SourceRectangle.Height))) {
                    if (viewPort.Left > sprites[a].Position.X) {
                        while (viewPort.Left > sprites[a].Position.X + 16 * 3)
                            sprites[a].Position = new Vector2(sprites[a].Position.X + 800, sprites[a].Position.Y);

                    } else {
                        sprites[a].Position = new Vector2(sprites[a].Position.X - 800, sprites[a].Position.Y);
                    }
                }
            }

            // Scrolls at 1/2.3 of basePosition.X, the fastest of the three; spacing counts from
            // the layer's own first index, 24.
            for (int a = 24; a < 30; a++) {

                // Index offset (a - 24) times 107: for a = 29 that is 5 * 107 = 535.
                sprites[a].Position = new Vector2(basePosition.X / 2.3f + (a - 24) * 107, sprites[a].Position.Y);
                // Same test and wrapping as the earlier loops, though these six tiles 107 apart
                // span only 642 while wrapping still moves by 800.
                if (!viewPort.Intersects(new Rectangle((int)sprites[a].Position.X, (int)sprites[a].Position.Y, sprites[a].SourceRectangle.Width, sprites[a].SourceRectangle.Height))) {
                    if (viewPort.Left > sprites[a].Position.X) {
                        while (viewPort.Left > sprites[a].Position.X + 16 * 3)
                            sprites[a].Position = new Vector2(sprites[a].Position.X + 800, sprites[a].Position.Y);

                    } else {
                        sprites[a].Position = new Vector2(sprites[a].Position.X - 800, sprites[a].Position.Y);
                    }
                }

            }
        }

        public void Draw(SpriteBatch spriteBatch) {
            // Sprites are drawn in list order, foreground first. How they stack depends on how the
            // caller began the SpriteBatch, given these layer depths.
            for (int a = 0; a < sprites.Count; a++) {
                sprites[a].Draw(spriteBatch);
            }
            backSprite = sprites[sprites.Count - 1];
            // Redraws index 30 into a 4000-pixel-wide destination at its own source height,
            // stretching that one region horizontally. This is in addition to its normal draw in
            // the loop above.
            spriteBatch.Draw(backSprite.Texture, new Rectangle((int)backSprite.Position.X, (int)backSprite.Position.Y, 4000, backSprite.SourceRectangle.Height),
                backSprite.SourceRectangle, backSprite.Color, 0f, Vector2.Zero, SpriteEffects.None,  backSprite.Layer);
        }

        /// <summary>
        /// A replacement list must keep at least 30 entries in the same layout, since Update
        /// indexes 4 to 29 directly and Draw reads the last entry.
        /// </summary>
        public List<Sprite> Sprites {
            get { return sprites; }
            set { sprites = value; }
        }
    }
}
