namespace BugGame.Gameplay
{
    /// <summary>
    /// Types of the events Player reacts to, with the values of Entity's constants of the same
    /// names.
    /// </summary>
    public static class EVENT_ID
    {
        public const string LADYBUG = "426";
        public const string ROLY_POLY = "341";
        public const string ROLY_POLY_ROLLED_UP = "344";
        public const string ROLY_POLY_STOPPED = "345";
        public const string FLY = "2551";
        public const string LEAF = "2636";
        public const string STAR = "2806";
        public const string VINES_UP = "10";
        public const string VINES_DOWN = "11";
        public const string BREAKABLE_BRICK = "87";
        public const string CRYSTAL = "256";
        public const string BEETLE_HELMET = "171";
        public const string GRASSHOPPER_HELMET = "172";
        public const string BUTTERFLY_HELMET = "173";
        public const string BEETLE_HELMET_LOST = "174";
        public const string GRASSHOPPER_HELMET_LOST = "175";
        public const string BUTTERFLY_HELMET_LOST = "176";
        public const string BATTERY = "2381";
        public const string WATER_SPLASH = "1286";
        public const string TRANSITION_STAR = "TransitionStar";
        public const string GOOMBA_SQUASHED = "514";
        public const string SCORE_100 = "1106";
        public const string SCORE_50 = "1107";
        public const string SCORE_1000 = "1108";
    }

    /// <summary>
    /// Types of the level tiles Player reacts to, with the values of Entity's constants of the
    /// same names.
    /// </summary>
    public static class OBJECT_ID
    {
        public const string BLANK = "85";
        public const string VINES_UP = "10";
        public const string VINES_DOWN = "11";
        public const string BREAKABLE_BRICK = "87";
        public const string INVISIBLE_BLOCK = "179";
        public const string TURNING_BLOCK = "434";
    }
}
