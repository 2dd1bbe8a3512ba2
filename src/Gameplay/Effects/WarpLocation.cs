/*
 * Holds a warp destination: a level name and a tile position stored as a Vector2. Both are set by
 * the constructor and can be replaced later through the properties.
 */
using Microsoft.Xna.Framework;

namespace BugGame.Gameplay.Effects
{
    public class WarpLocation
    {
        Vector2 tilePosition;
        string levelName;

        public WarpLocation(string levelName, Vector2 tilePosition)
        {
            this.levelName = levelName;
            this.tilePosition = tilePosition;
        }

        public Vector2 Tileposition
        {
            get { return tilePosition; }
            set { tilePosition = value; }
        }

        public string LevelName
        {
            get { return levelName; }
            set { levelName = value; }
        }
    }
}
