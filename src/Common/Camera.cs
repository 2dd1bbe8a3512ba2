using System;
using BugGame.Gameplay;
using Microsoft.Xna.Framework;

namespace BugGame.Common {
    public class Camera {
        // Percentage of screen the player is allowed to move within before the camera begins to track
        private const float HORIZONTAL_SCREEN_MOVE_PERCENT = 0.5f;
        private const float VERTICAL_SCREEN_MOVE_PERCENT = 0.5f;

        // How quickly the camera moves toward its target position
        private const float CAMERA_INTERPOLATE_PERCENT = 0.2f;

        /// <summary>
        /// The reset viewport spans five screens in each direction, centred on the current view.
        /// </summary>
        private const int RESET_SCREENS_HORZ_WIDTH = 5;
        private const int RESET_SCREENS_VERT_HEIGHT = 5;

        private Vector2 minimums;
        private Vector2 maximums;
        private Vector3 scale;

        public Vector3 Scale {
            get { return scale; }
            set { scale = value; }
        }
        public void updateMaximums(Vector2 stageSize) {
            // Level size in pixels after scaling, e.g. 100 tiles * 16 * scale 2 = 3200.
            maximums = new Vector2(stageSize.X * Global.TileSizeX * scale.X, stageSize.Y * Global.TileSizeY * scale.Y);
        }

        /// <summary>
        /// How far the origin of the drawing plane is offset (i.e.: how far the camera is anchored from the top-left corner of the game world).
        /// </summary>
        public Vector2 offSet = Vector2.Zero;

        /// <summary>
        /// The offset before it is truncated to whole pixels, so that steps of under a pixel add
        /// up and the camera reaches its target.
        /// </summary>
        private Vector2 exactOffSet = Vector2.Zero;

        /// <summary>
        /// The current viewport.
        /// </summary>
        public static Rectangle viewPort { get; set; }

        /// <summary>
        /// The reset viewport, when the game loads before a level
        /// </summary>
        public static Rectangle resetViewPort { get; set; }

        /// <summary>
        /// Initializes a instance of the <see cref="Camera"/> class.
        /// </summary>
        public Camera() {
            minimums = Vector2.Zero;
            viewPort = new Rectangle();
            resetViewPort = new Rectangle();
        }
        public Camera(Vector3 scale) {
            minimums = Vector2.Zero;
            viewPort = new Rectangle();
            resetViewPort = new Rectangle();
            this.scale = scale;
        }

        /// <summary>
        /// Updates the camera state.
        /// </summary>
        /// <param name="player">The player.</param>
        public void Update(Player player) {

            // Copied before the new target is computed, because SmoothStep eases from the previous
            // frame's offset.
            Vector2 originalOffSet = exactOffSet;
            // Target offset that puts the player half a screen (in world units) from the left
            // edge, shifted by one tile.
            float newOffX = (-1f * ((Global.ScreenWidth) * 0.5f / scale.X - player.Position.X - Global.TileSizeX));
            if (newOffX > (maximums.X - Global.ScreenWidth) / scale.X) {
                newOffX = (maximums.X - Global.ScreenWidth) / scale.X;
                
            } else if (newOffX < (minimums.X)) {
                newOffX = minimums.X;
            }
            // A level narrower than the view is centred instead; this test comes after the clamp
            // so it overrides it, giving a negative offset of half the leftover width.
            if (player.Level.Width * Global.TileSizeX < Global.ScreenWidth / scale.X) { 
                newOffX = (Global.ScreenWidth / scale.X - player.Level.Width * Global.TileSizeX) / -2;
            }

            float newOffY = (-1f * ((Global.ScreenHeight) * 0.5f / scale.Y - player.Position.Y - Global.TileSizeY));
            if (newOffY > (maximums.Y - Global.ScreenHeight) / scale.Y) {
                newOffY = (maximums.Y - Global.ScreenHeight) / scale.Y;
                
            } else if (newOffY < (minimums.Y )) {
                newOffY = minimums.Y;
            }
            // Same centring vertically for a level shorter than the view.
            if (player.Level.Height * Global.TileSizeY < Global.ScreenHeight / scale.Y) {
                newOffY = (Global.ScreenHeight / scale.Y - player.Level.Height * Global.TileSizeY) / -2;
            }
            
            // Moves 20% of the way along a smoothstep curve toward the target each frame, so the
            // camera lags the player and catches up smoothly.
            exactOffSet = Vector2.SmoothStep(originalOffSet, new Vector2(newOffX, newOffY), CAMERA_INTERPOLATE_PERCENT);
            
            // Truncated to whole pixels so tiles land on integer positions and don't shimmer.
            offSet = new Vector2((int)exactOffSet.X, (int)exactOffSet.Y);
            // Math.Abs keeps the rectangle's position non-negative when a centred level produces a
            // negative offset.
            viewPort = new Rectangle(Math.Abs((int)offSet.X), Math.Abs((int)offSet.Y), Global.ScreenWidth, Global.ScreenHeight);
            // Starts two screens up and left of the view, so the five-screen rectangle stays
            // centred on it.
            resetViewPort = new Rectangle(Math.Abs((int)offSet.X) - Global.ScreenWidth * 2, Math.Abs((int)offSet.Y) - Global.ScreenHeight * 2,
                Global.ScreenWidth * RESET_SCREENS_HORZ_WIDTH, Global.ScreenHeight * RESET_SCREENS_VERT_HEIGHT);
        }

        public void Reset() {
            offSet = Vector2.Zero;
            exactOffSet = Vector2.Zero;
        }

        /// <summary>
        /// Sets the camera's offset and viewport for a new level.
        /// </summary>
        /// <param name="player">The player.</param>
        public void SetForNewStage(Player player) {
            // Places the player at once with no smoothing, at Update's target, then clamps
            // between the minimum and the level-minus-screen limit, as Update does. Update
            // centres a level narrower than the view from there.
            offSet.X = player.Position.X + Global.TileSizeX - Global.ScreenWidth * 0.5f / scale.X;
            offSet.X = MathHelper.Max(offSet.X, minimums.X);
            offSet.X = MathHelper.Min(offSet.X, (maximums.X - Global.ScreenWidth) / scale.X);

            offSet.Y = player.Position.Y + Global.TileSizeY - Global.ScreenHeight * 0.5f / scale.Y;
            offSet.Y = MathHelper.Max(offSet.Y, minimums.Y);
            offSet.Y = MathHelper.Min(offSet.Y, (maximums.Y - Global.ScreenHeight) / scale.Y);
            exactOffSet = offSet;
            viewPort = new Rectangle((int)Math.Abs(offSet.X), (int)Math.Abs(offSet.Y), Global.ScreenWidth, Global.ScreenHeight);
            resetViewPort = new Rectangle((int)Math.Abs(offSet.X) - Global.ScreenWidth * 2, Math.Abs((int)offSet.Y) - Global.ScreenHeight * 2,
              Global.ScreenWidth * RESET_SCREENS_HORZ_WIDTH, Global.ScreenHeight * RESET_SCREENS_VERT_HEIGHT);
        }
    }
}
