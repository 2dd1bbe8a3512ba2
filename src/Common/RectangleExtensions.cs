using System;
using Microsoft.Xna.Framework;

namespace BugGame.Common
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// How far rectangle a overlaps rectangle b on each axis, signed so that adding it to a's
        /// position moves a out of b. Vector2.Zero when they do not intersect.
        /// </summary>
        public static Vector2 GetIntersectionDepth(this Rectangle a, Rectangle b)
        {
            float halfWidthA = a.Width / 2.0f;
            float halfHeightA = a.Height / 2.0f;
            float halfWidthB = b.Width / 2.0f;
            float halfHeightB = b.Height / 2.0f;

            float distanceX = (a.Left + halfWidthA) - (b.Left + halfWidthB);
            float distanceY = (a.Top + halfHeightA) - (b.Top + halfHeightB);
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
            {
                return Vector2.Zero;
            }

            float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;
            return new Vector2(depthX, depthY);
        }
    }
}
