/*
 * Groups plain structs and enums for projector, on-screen image overlay and camera settings. A
 * ProjectorConfiguration chooses RS232 or IR control, carries serial framing settings and holds a
 * separate source choice for each input. ProjectorProtocol keeps raw command bytes together with a
 * repeat count and a send interval. Several framing and source enums carry an Unknown member
 * alongside their real options.
 */
namespace CalnoRix
{
    #region ProjectorControl
    public struct ProjectorConfiguration
    {
        #region Data
        /// <summary>
        /// A default-constructed value has controlType RS232, Eight data bits, None parity and One
        /// stop bit, because each of those members is zero.
        /// </summary>
        public ProjectorControlType controlType;

        public string modelName;

        // RS232 Settings
        public int baudrate;

        public ProjectorDataBits dataBits;

        public ProjectorParityBit parityBit;

        public ProjectorStopBits stopBits;
        #endregion

        #region Method
        public ProjectorSourceSelectForInputMode sourceSelectForPC;
        public ProjectorSourceSelectForInputMode sourceSelectForLaptop;
        public ProjectorSourceSelectForInputMode sourceSelectForHDMI3;
        public ProjectorSourceSelectForInputMode sourceSelectForVGA1;
        public ProjectorSourceSelectForInputMode sourceSelectForVGA2;

        public bool repeatForConfirmWhenIRPowerOff; // only applicable when IR used for projector control
        #endregion
    }

    public struct ProjectorProtocol
    {
        /// <summary>
        /// The length of codes is not bounded here, and the unit of sendInterval is not stated in
        /// this struct.
        /// </summary>
        public byte[] codes;
        public int sendRepeat;
        public float sendInterval;
    }

    public enum ProjectorControlType
    {
        RS232 = 0,
        IR,
    }

    public enum ProjectorDataBits
    {
        Eight = 0,
        Nine,
        Unknown,
    }

    public enum ProjectorParityBit
    {
        None = 0,
        Even,
        Odd,
        Unknown,
    }

    public enum ProjectorStopBits
    {
        One = 0,
        Two,
        Unknown,
    }

    public enum ProjectorSourceSelectForInputMode
    {
        /// <summary>
        /// NotApplied is zero, so a default-initialised configuration applies no source for any
        /// input.
        /// </summary>
        NotApplied = 0,
        Source1,
        Source2,
        Unknown,
    }
    #endregion

    #region OSD
    public struct OSDImageConfiguration
    {
        #region Data
        public bool isEnabled;

        // Original size
        public int leftMargin; // margin on normalized screen area
        public int topMargin; // margin on normalized screen area
        public int rightMargin; // margin on normalized screen area
        public int bottomMargin; // margin on normalized screen area

        public int horzPosition;
        public int vertPosition;
        #endregion
    }
    #endregion

    #region Camera
    public struct CameraConfiguration
    {
        // Communication Setting
        public int indexProtocol;
        public int baudrate;
        public int indexPort;
    }
    #endregion
}
