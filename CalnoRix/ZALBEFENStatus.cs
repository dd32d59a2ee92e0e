/*
 * Bundles a controller's full settings snapshot: live status, general configuration, an audio
 * status array, projector configuration and protocols, raw IR data, lifter settings and streaming
 * settings.
 */
using System.Windows;

namespace CalnoRix
{
    public struct ZALBEFENSettings
    {
        public ZALBEFENStatus zalbefenStatus;

        public GeneralConfiguration generalConfig;

        /// <summary>
        /// The array fields are null in a default value and must be allocated before they are
        /// indexed.
        /// </summary>
        public AudioStatus[] audioStatus;

        public ProjectorConfiguration projectorConfig;
        public ProjectorProtocol[] projectorProtocol;

        public byte[][] irData;

        public ScreenElevatorConfiguration screenElevatorConfig;

        public StreamingConfiguration streamingConfig;
    }

    public struct ZALBEFENStatus
    {
        #region Input Selection
        public byte inputSelection;

        public byte indexSelectedProjector;
        #endregion


        #region Level
        /// <summary>
        /// Each of the four audio inputs has a volume byte and its own mute flag.
        /// </summary>
        public byte volumeGooseneck;

        public bool muteGooseneck;

        public byte volumeMic1;

        public bool muteMic1;

        public byte volumeMic2;

        public bool muteMic2;

        public byte volumeHDMILine;

        public bool muteHDMILine;
        #endregion

        public byte indexSelectedAVPlayer;
    }
}
