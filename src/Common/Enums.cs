namespace BugGame.Common
{
    public static class Enums
    {
        /// <summary>
        /// Where an event stands in a tunnel; compared with Event.InsideTunnel.
        /// </summary>
        public static class TunnelPosition
        {
            public const int None = 0;
            public const int Start = 1;
            public const int End = 2;
        }
    }
}
