namespace CalnoRix
{
    #region Lifter
    public struct ScreenElevatorConfiguration
    {
        public bool isScreenControlEnabledWhenProjectorOn;

        public bool isElevatorControlEnabledWhenProjectorOn;


        public bool isScreenControlEnabledWhenProjectorOff;

        public bool isElevatorControlEnabledWhenProjectorOff;


        /// <summary>
        /// All timings are milliseconds in an int; for example, 1500 means a 1.5 second delay.
        /// </summary>
        public int screenStartDelayWhenProjectorOn; // in ms

        public int screenDownTimeWhenProjectorOn; // in ms

        public int elevatorStartDelayWhenProjectorOn; // in ms

        public int elevatorDownTimeWhenProjectorOn; // in ms


        /// <summary>
        /// Off-side timings mirror the on-side ones, with up times in place of down times.
        /// </summary>
        public int screenStartDelayWhenProjectorOff; // in ms

        public int screenUpTimeWhenProjectorOff; // in ms

        public int elevatorStartDelayWhenProjectorOff; // in ms

        public int elevatorUpTimeWhenProjectorOff; // in ms        
    }
    #endregion
}
