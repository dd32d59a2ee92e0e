/*
 * Holds start-up and exit behaviour: which devices power on or off, the Wake-on-LAN target,
 * password and start page switches, auto screen-off and auto-exit timers, and the source for each
 * HDMI output.
 */
using System.Windows;

namespace CalnoRix
{
    public struct GeneralConfiguration
    {
        public byte inputSourceWhenStart;

        public byte usbSelectionForHDMI3VGA;

        public byte hdmiEDIDSelection;

        public bool isPCPowerOnEnabledWhenStart;

        public bool isProjectorPowerOnEnabledWhenStart;

        public bool isAmpPowerOnEnabledWhenStart;

        public bool isPCPowerOffEnabledWhenExit;

        public bool isProjectorPowerOffEnabledWhenExit;

        public bool isAmpPowerOffEnabledWhenExit;

        public byte[] macAddressForWOL;

        public ushort portForWOL;

        public bool isPasswordEnabled;

        public bool isStartPageEnabled;

        public bool isAutoScreenOffEnabled;

        /// <summary>
        /// The waiting times are ushort, so neither can exceed 65535 in whatever unit callers use.
        /// </summary>
        public ushort screenOffWaitingTime;

        public bool isAutoExitEnabled;

        public ushort exitWaitingTime;

        public HDMIOutputSource sourceForHDMI1;
        public HDMIOutputSource sourceForHDMI2;
        public HDMIOutputSource sourceForHDMI3;


        // Since ZALBEFEN-1500BT-WH
        public bool isAuxTerminalUsedForPCPowerControl; // new field on ZALBEFEN-1500BT-WH


        public bool keepSubBoardPower;

        // Since ZALBEFEN-1500BT-WH
        public bool isProjector2Enable;
    }

    public enum HDMIOutputSource
    {
        /// <summary>
        /// FollowedInputSelection is zero, so a default configuration makes every HDMI output
        /// follow the current input selection.
        /// </summary>
        FollowedInputSelection = 0,
        PC,
        LAPTOP,
        HDMI3,
    }
}
