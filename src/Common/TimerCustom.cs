namespace BugGame.Common
{
    /// <summary>
    /// Counts milliseconds fed to it by Update; Done once the count reaches the maximum.
    /// </summary>
    public class TimerCustom
    {
        private int currentMilliseconds;
        private int maxMilliseconds;

        public TimerCustom(int maxMilliseconds)
        {
            this.maxMilliseconds = maxMilliseconds;
            currentMilliseconds = 0;
        }

        public void Update(int milliseconds)
        {
            currentMilliseconds += milliseconds;
        }

        public void Reset()
        {
            currentMilliseconds = 0;
        }

        /// <summary>
        /// Jumps straight to the end, so Done is true until the next Reset.
        /// </summary>
        public void ForceComplete()
        {
            currentMilliseconds = maxMilliseconds;
        }

        public bool Done
        {
            get { return currentMilliseconds >= maxMilliseconds; }
        }

        public int CurrentMilliseconds
        {
            get { return currentMilliseconds; }
            set { currentMilliseconds = value; }
        }

        public int MaxMilliseconds
        {
            get { return maxMilliseconds; }
            set { maxMilliseconds = value; }
        }
    }
}
