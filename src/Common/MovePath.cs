using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BugGame.Common
{
    /// <summary>
    /// Waypoints, as offsets from where the path starts, that an entity lerps through in order.
    /// </summary>
    public class MovePath
    {
        private float speed;
        private bool looped;
        private int index;
        private List<Vector2> waypoints;
        private List<Vector2> waypointScales;

        public MovePath(float speed, bool looped)
        {
            this.speed = speed;
            this.looped = looped;
            index = 0;
        }

        /// <summary>
        /// The share of the remaining distance covered each frame.
        /// </summary>
        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public bool Looped
        {
            get { return looped; }
            set { looped = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public List<Vector2> Waypoints
        {
            get { return waypoints; }
            set { waypoints = value; }
        }

        /// <summary>
        /// The scale to take while heading for the waypoint of the same index.
        /// </summary>
        public List<Vector2> WaypointScales
        {
            get { return waypointScales; }
            set { waypointScales = value; }
        }
    }
}
