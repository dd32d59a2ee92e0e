/*
 * Sends settings and control commands to a connected controller and reassembles the bytes it
 * receives into packets. Most setters build a frame by hand: byte 0 is the total length, bytes 1
 * and 2 are 0x0C and 0xFF, byte 3 is an operation code, then the payload. SetChecksum is always
 * called after the length byte is set and just before WritePacket. Other requests go through
 * SendCommand, SendCommandEx, SendIWBRequest or SendIWBInquiry, which are handed only a code and
 * parameter bytes. Many setters also store what they sent in fields such as zalbefenStatus,
 * audioStatus, irData or the configuration fields, and compare against those fields to skip
 * repeats.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CalnoRix
{
    public partial class JALRATRARemoteControl : IDisposable, IProtocolProcessor
    {
        public ControllerAdditionalInformation ControllerAdditionalInformation { get { 
            return _controllerAdditionalInformation; 
        } }

        /// <summary>
        /// Count of audio sources from the backing field; the per-index audio setters below index
        /// audioStatus, so callers should keep their index below this count.
        /// </summary>
        public int NumofAudioSource { get { return _numofAudioSource; } }
        
        /// <summary>
        /// Connection type and status are read live from the communications object, not cached
        /// here.
        /// </summary>
        public ConnectionType ConnectionType { get { return communications.ConnectionType; } }
        public ConnectionStatus ConnectionStatus { get { return communications.ConnectionStatus; } }
        
        public bool IsPortTypeCDC { get { return _isPortTypeCDC; } }

        /// <summary>
        /// Reads and writes go straight through to the communications object, so a change takes
        /// effect on that object at once.
        /// </summary>
        public int Baudrate { 
            get { return communications.Baudrate; } 
            set { communications.Baudrate = value; } 
        }

        /// <summary>
        /// True only for ConnectionStatus.Connected; every other status reads as not connected.
        /// </summary>
        public bool IsConnected { get { return ConnectionStatus == ConnectionStatus.Connected; } }

        /// <summary>
        /// Stops the alive checking and closes the link, passing false to the communications
        /// object's Disconnect.
        /// </summary>
        public void Disconnect()
        {
            // The flag is cleared before the link is closed, so it already reads false while the
            // disconnect runs.
            shouldCheckAlive = false;
            communications.Disconnect(false);
        }

        /// <summary>
        /// Asks the controller for its model ID, with 0 as the single parameter byte.
        /// </summary>
        public void SendDiscoveryCommand()
        {
            SendCommand(Command.GET_MODEL_ID, 0);
        }

        /// <summary>
        /// Feeds raw incoming bytes into the shared packetReceiving assembler and hands each
        /// completed packet to ProcessPacket, all while holding the packetReceiving lock.
        /// </summary>
        public void ProcessReceivedData(byte[] data)
        {
            lock (packetReceiving)
            {
                // Environment.TickCount can wrap around, but the int subtraction below still gives
                // the elapsed milliseconds in the default unchecked context.
                int ticksCurrent = Environment.TickCount;
                // A partial packet (wp above zero) that has seen no byte for 1000 ms or more is
                // thrown away, so a new burst starts a fresh packet instead of being joined to
                // stale bytes.
                if (packetReceiving.wp > 0)
                {
                    int diff = ticksCurrent - packetReceiving.ticksLastReceived;
                    if (diff >= 1000) packetReceiving.Clear();
                }
                // The timestamp is refreshed on every call, even when data is empty, so an empty
                // call still resets the idle timer.
                packetReceiving.ticksLastReceived = ticksCurrent;

                foreach (byte b in data)
                {
                    // Read returns true when a byte completes a packet; one call's data can finish
                    // several packets, and each one is processed in turn.
                    if (packetReceiving.Read(b))
                    {
                        // The assembler's buffer is reused for the next packet, so buffer[0] bytes
                        // (the packet's own length byte) are copied into a new 256-byte array
                        // before ProcessPacket gets it.
                        byte[] buf = new byte[256];
                        Array.Copy(packetReceiving.buffer, buf, packetReceiving.buffer[0]);
                        ProcessPacket(buf);
                    }
                }
            }
        }

        /// <summary>
        /// Drops any partial packet. It takes the same lock as ProcessReceivedData, so it cannot
        /// run in the middle of a byte stream being assembled.
        /// </summary>
        public void ClearPendingData()
        {
            lock (packetReceiving)
            {
                packetReceiving.Clear();
            }
        }




        #region Set of general data from ZALBEFEN
        /// <summary>
        /// The input number is cast to a byte, so only its low 8 bits are sent.
        /// </summary>
        public void SetInputSelection(int input)
        {
            SendCommand(Command.INPUT_SEL, (byte)input);
        }
        /// <summary>
        /// The LifterAction value is sent as the byte parameter, with no local state kept.
        /// </summary>
        public void TurnElevator(LifterAction action)
        {
            SendCommand(Command.PROJECTOR_ELEVATOR_CONTROL, (byte)action);
        }
        public void TurnScreen(LifterAction action)
        {
            SendCommand(Command.SCREEN_CONTROL, (byte)action);
        }
        public void TurnLight(bool on)
        {
            SendCommand(Command.LIGHT_CONTROL, (byte)(on ? 1 : 0));
        }

        /// <summary>
        /// Selects which projector the following projector commands apply to; the index goes out as
        /// one byte.
        /// </summary>
        public void SelectProjector(int index)
        {
            SendCommand(Command.PROJECTOR_SEL, (byte)index);
        }
        /// <summary>
        /// Each pair of enum values maps to one command with a 0/1 parameter. For example,
        /// SelectSource1 sends PROJECTOR_SOURCE with 0 and SelectSource2 sends it with 1. Values
        /// not listed send nothing.
        /// </summary>
        public void ControlProjector(ProjectorCommand control)
        {
            switch (control)
            {
                case ProjectorCommand.PowerOn:
                case ProjectorCommand.PowerOff:
                    SendCommand(Command.PROJECTOR_POWER, (byte)(control == ProjectorCommand.PowerOn ? 1 : 0));
                    break;
                case ProjectorCommand.SelectSource1:
                case ProjectorCommand.SelectSource2:
                    SendCommand(Command.PROJECTOR_SOURCE, (byte)(control == ProjectorCommand.SelectSource1 ? 0 : 1));
                    break;
                case ProjectorCommand.MuteOn:
                case ProjectorCommand.MuteOff:
                    SendCommand(Command.PROJECTOR_MUTE, (byte)(control == ProjectorCommand.MuteOn ? 1 : 0));
                    break;
            }
        }

        public void SelectAVPlayer(int index)
        {
            SendCommand(Command.AVPLAYER_SEL, (byte)index);
        }
        /// <summary>
        /// The AVPlayerControl value itself becomes the parameter byte.
        /// </summary>
        public void ControlAVPlayer(AVPlayerControl control)
        {
            SendCommand(Command.AVPLAYER_CONTROL, (byte)control);
        }

        /// <summary>
        /// Sends only when the value differs from the cached zalbefenStatus field, and updates the
        /// cache before sending. Calling again with the same value sends nothing. The other
        /// gooseneck, mic and HDMI line setters follow the same pattern.
        /// </summary>
        public void SetGooseneckVolume(byte value)
        {
            if (zalbefenStatus.volumeGooseneck != value)
            {
                zalbefenStatus.volumeGooseneck = value;
                SendCommand(Command.GOOSENECK_VOLUME, value);
            }
        }
        /// <summary>
        /// Mute is sent as 1 for true and 0 for false, and only when it differs from the cached
        /// state.
        /// </summary>
        public void SetGooseneckMute(bool value)
        {
            if (zalbefenStatus.muteGooseneck != value)
            {
                zalbefenStatus.muteGooseneck = value;
                SendCommand(Command.GOOSENECK_MUTE, (byte)(value ? 1 : 0));
            }
        }

        public void SetMic1Volume(byte value)
        {
            if (zalbefenStatus.volumeMic1 != value)
            {
                zalbefenStatus.volumeMic1 = value;
                SendCommand(Command.MIC1_VOLUME, value);
            }
        }
        public void SetMic1Mute(bool value)
        {
            if (zalbefenStatus.muteMic1 != value)
            {
                zalbefenStatus.muteMic1 = value;
                SendCommand(Command.MIC1_MUTE, (byte)(value ? 1 : 0));
            }
        }

        public void SetMic2Volume(byte value)
        {
            if (zalbefenStatus.volumeMic2 != value)
            {
                zalbefenStatus.volumeMic2 = value;
                SendCommand(Command.MIC2_VOLUME, value);
            }
        }
        public void SetMic2Mute(bool value)
        {
            if (zalbefenStatus.muteMic2 != value)
            {
                zalbefenStatus.muteMic2 = value;
                SendCommand(Command.MIC2_MUTE, (byte)(value ? 1 : 0));
            }
        }

        public void SetHDMILineVolume(byte value)
        {
            if (zalbefenStatus.volumeHDMILine != value)
            {
                zalbefenStatus.volumeHDMILine = value;
                SendCommand(Command.HDMI_LINE_VOLUME, value);
            }
        }
        public void SetHDMILineMute(bool value)
        {
            if (zalbefenStatus.muteHDMILine != value)
            {
                zalbefenStatus.muteHDMILine = value;
                SendCommand(Command.HDMI_LINE_MUTE, (byte)(value ? 1 : 0));
            }
        }
        #endregion



        #region Set of audio data from ZALBEFEN
        /// <summary>
        /// The index selects an entry in audioStatus and is also sent as the first parameter byte
        /// through SendCommandEx. It must be a valid index of audioStatus, or the lookup throws
        /// before anything is sent. Only changed values are sent.
        /// </summary>
        public void SetAudioVolume(int index, byte value)
        {
            if (audioStatus[index].volume != value)
            {
                audioStatus[index].volume = value;
                SendCommandEx(Command.AUDIO_VOLUME, (byte)index, value);
            }
        }
        public void SetAudioBass(int index, byte value)
        {
            if (audioStatus[index].bass != value)
            {
                audioStatus[index].bass = value;
                SendCommandEx(Command.AUDIO_BASS, (byte)index, value);
            }
        }
        public void SetAudioMiddle(int index, byte value)
        {
            if (audioStatus[index].middle != value)
            {
                audioStatus[index].middle = value;
                SendCommandEx(Command.AUDIO_MIDDLE, (byte)index, value);
            }
        }
        public void SetAudioTreble(int index, byte value)
        {
            if (audioStatus[index].treble != value)
            {
                audioStatus[index].treble = value;
                SendCommandEx(Command.AUDIO_TREBLE, (byte)index, value);
            }
        }
        /// <summary>
        /// Either a changed flag or a changed value triggers a send. Both are stored, then packed
        /// into one byte: the flag goes in bit 7 (0x80) and the value in the low bits. For example,
        /// value 40 with the default enabled sends 40 | 0x80 = 168, and without it sends 40.
        /// </summary>
        public void SetAudioDefaultVolume(int index, bool usesDefaultVolume, byte value)
        {
            if (usesDefaultVolume != audioStatus[index].usesDefaultVolume ||
                audioStatus[index].defaultVolume != value)
            {
                audioStatus[index].usesDefaultVolume = usesDefaultVolume;
                audioStatus[index].defaultVolume = value;
                SendCommandEx(Command.AUDIO_DEFAULT_VOLUME, (byte)index, (byte)(value | (usesDefaultVolume ? 0x80 : 0)));
            }
        }
        public void SetAudioMute(int index, bool mute)
        {
            if (audioStatus[index].mute != mute)
            {
                audioStatus[index].mute = mute;
                SendCommandEx(Command.AUDIO_MUTE, (byte)index, (byte)(mute ? 1 : 0));
            }
        }
        #endregion
        

        /// <summary>
        /// Builds the general setup frame (code 0x58). Its length depends on the controller model.
        /// On ZALBEFEN_1000, wp ends at 27 and the length byte is 28. On the other branch nine tail
        /// bytes are written, wp ends at 35 and the length byte is 36.
        /// </summary>
        public bool SetGeneralConfiguration(GeneralConfiguration generalConfig)
        {
            byte[] buf = new byte[256];
            // Length is unknown until the payload is written, so byte 0 starts at 0 and is filled
            // in at the end.
            buf[0] = 0;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x58;

            int wp = 4;
            buf[wp++] = generalConfig.inputSourceWhenStart;
            buf[wp++] = generalConfig.usbSelectionForHDMI3VGA;
            buf[wp++] = generalConfig.hdmiEDIDSelection;
            buf[wp++] = (byte)(generalConfig.isPCPowerOnEnabledWhenStart ? 1 : 0);
            buf[wp++] = (byte)(generalConfig.isProjectorPowerOnEnabledWhenStart ? 1 : 0);
            buf[wp++] = (byte)(generalConfig.isPCPowerOffEnabledWhenExit ? 1 : 0);
            buf[wp++] = (byte)(generalConfig.isProjectorPowerOffEnabledWhenExit ? 1 : 0);
            // The Wake-on-LAN MAC address must have at least 6 bytes; exactly six are copied.
            for (int i = 0; i < 6; i++)
            {
                buf[wp++] = generalConfig.macAddressForWOL[i];
            }
            // 16-bit values are written low byte first. For example, port 9 is written as 0x09,
            // 0x00.
            buf[wp++] = (byte)generalConfig.portForWOL;
            buf[wp++] = (byte)(generalConfig.portForWOL >> 8);

            buf[wp++] = (byte)(generalConfig.isPasswordEnabled ? 1 : 0);
            buf[wp++] = (byte)(generalConfig.isAutoScreenOffEnabled ? 1 : 0);
            // The screen-off and exit waiting times are also sent as two bytes, low byte first, so
            // only values up to 65535 survive.
            buf[wp++] = (byte)generalConfig.screenOffWaitingTime;
            buf[wp++] = (byte)(generalConfig.screenOffWaitingTime >> 8);
            buf[wp++] = (byte)(generalConfig.isAutoExitEnabled ? 1 : 0);
            buf[wp++] = (byte)generalConfig.exitWaitingTime;
            buf[wp++] = (byte)(generalConfig.exitWaitingTime >> 8);

            // Any model other than ZALBEFEN_1000 takes the longer tail; only the start-page flag
            // is common to both layouts.
            if (_controllerModel == ControllerModel.ZALBEFEN_1000)
                buf[wp++] = (byte)(generalConfig.isStartPageEnabled ? 1 : 0);
            else // ZALBEFEN-2000
            {
                buf[wp++] = (byte)generalConfig.sourceForHDMI1;
                buf[wp++] = (byte)generalConfig.sourceForHDMI2;
                buf[wp++] = (byte)generalConfig.sourceForHDMI3;
                buf[wp++] = (byte)(generalConfig.isAuxTerminalUsedForPCPowerControl ? 1 : 0);
                buf[wp++] = (byte)(generalConfig.isAmpPowerOnEnabledWhenStart ? 1 : 0);
                buf[wp++] = (byte)(generalConfig.isAmpPowerOffEnabledWhenExit ? 1 : 0);
                buf[wp++] = (byte)(generalConfig.keepSubBoardPower ? 1 : 0);
                buf[wp++] = (byte)(generalConfig.isStartPageEnabled ? 1 : 0);
                buf[wp++] = (byte)(generalConfig.isProjector2Enable ? 1 : 0);
            }
            // The length counts one byte past the payload, and it has to be set before SetChecksum
            // runs on the frame.
            buf[0] = (byte)(wp + 1);
            SetChecksum(buf);

            bool ret = WritePacket(buf);

            // The argument is stored whether WritePacket succeeded or not; the return value alone
            // reports the write result.
            this.generalConfig = generalConfig;

            return ret;
        }

        /// <summary>
        /// Writes the projector's serial setup with code 0x4E and selector byte 0.
        /// SetProjectorProtocol uses the same code with the command value plus one in byte 4. The
        /// payload is a fixed size here: wp ends at 43, so the length byte is 44.
        /// </summary>
        public bool SetProjectorConfiguration(ProjectorConfiguration projectorConfig)
        {
            byte[] buf = new byte[256];
            buf[0] = 0;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x4E; //WRITE_PROJECTOR_SETUP;

            buf[4] = 0;
            buf[5] = (byte)projectorConfig.controlType;
            int wp = 6;
            // The model name always takes exactly 24 bytes: longer names are cut off and shorter
            // or null names are padded with zeros. Each char keeps only its low 8 bits.
            for (int i = 0; i < 24; i++)
            {
                if (projectorConfig.modelName != null && i < projectorConfig.modelName.Length)
                    buf[wp] = (byte)projectorConfig.modelName[i];
                else
                    buf[wp] = 0;
                wp++;
            }
            // The baud rate takes four bytes, low first. For example, 115200 (0x0001C200) is
            // written as 00 C2 01 00.
            buf[wp++] = (byte)projectorConfig.baudrate;
            buf[wp++] = (byte)(projectorConfig.baudrate >> 8);
            buf[wp++] = (byte)(projectorConfig.baudrate >> 16);
            buf[wp++] = (byte)(projectorConfig.baudrate >> 24);
            buf[wp++] = (byte)projectorConfig.dataBits;
            buf[wp++] = (byte)projectorConfig.parityBit;
            buf[wp++] = (byte)projectorConfig.stopBits;
            buf[wp++] = (byte)projectorConfig.sourceSelectForPC;
            buf[wp++] = (byte)projectorConfig.sourceSelectForLaptop;
            buf[wp++] = (byte)projectorConfig.sourceSelectForHDMI3;
            buf[wp++] = (byte)projectorConfig.sourceSelectForVGA1;
            buf[wp++] = (byte)projectorConfig.sourceSelectForVGA2;
            buf[wp++] = (byte)(projectorConfig.repeatForConfirmWhenIRPowerOff ? 1 : 0);
            buf[0] = (byte)(wp + 1);
            SetChecksum(buf);

            bool ret = WritePacket(buf);

            this.projectorConfig = projectorConfig;

            return ret;
        }

        /// <summary>
        /// Writes one projector command's code sequence into a fixed 33-byte frame. Bytes 6 to 29
        /// hold the codes, bytes 30 and 31 hold repeat and interval, and byte 32 is the only byte
        /// left unwritten before SetChecksum. codes must not be null.
        /// </summary>
        public bool SetProjectorProtocol(ProjectorCommand projectorCommand, ProjectorProtocol projectorProtocol)
        {
            byte[] buf = new byte[33];
            buf[0] = 33;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x4E; //WRITE_PROJECTOR_SETUP;

            // Adding one keeps every command's selector away from 0, which
            // SetProjectorConfiguration uses for its own payload.
            buf[4] = (byte)(projectorCommand + 1);
            int wp = 5;
            // The count byte is capped at 24 to match the code area; extra codes are dropped.
            buf[wp++] = (byte)(projectorProtocol.codes.Length > 24 ? 24 : projectorProtocol.codes.Length);
            for (int i = 0; i < 24; i++)
            {
                if (i < projectorProtocol.codes.Length)
                    buf[wp] = projectorProtocol.codes[i];
                else
                    buf[wp] = 0;
                wp++;
            }
            // Both values are sent minus one. The interval is in half-second steps, so 1.5 seconds
            // becomes 1.5 / 0.5 - 1 = 2, and a repeat of 3 becomes 2.
            buf[wp++] = (byte)(projectorProtocol.sendRepeat - 1);
            buf[wp++] = (byte)((projectorProtocol.sendInterval / 0.5) - 1);

            SetChecksum(buf);
            bool ret = WritePacket(buf);

            // The cached protocol is indexed by the command value itself, without the +1 used in
            // the frame.
            this.projectorProtocol[(int)projectorCommand] = projectorProtocol;

            return ret;
        }

        /// <summary>
        /// The fixed 14-byte frame puts the flags in byte 4 and eight timing bytes in bytes 5 to
        /// 12. Byte 13 is the only one left for SetChecksum.
        /// </summary>
        public bool SetScreenElevatorConfiguration(ScreenElevatorConfiguration screenElevatorConfig)
        {
            byte[] buf = new byte[14];
            buf[0] = 14;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x50; //WRITE_RAISER_SETUP;

            // Four flags are packed into bits 0 to 3. For example, screen control when on plus
            // elevator control when off gives 1 | 8 = 9.
            buf[4] = (byte)(screenElevatorConfig.isScreenControlEnabledWhenProjectorOn ? 1 : 0);
            buf[4] |= (byte)(screenElevatorConfig.isElevatorControlEnabledWhenProjectorOn ? 2 : 0);
            buf[4] |= (byte)(screenElevatorConfig.isScreenControlEnabledWhenProjectorOff ? 4 : 0);
            buf[4] |= (byte)(screenElevatorConfig.isElevatorControlEnabledWhenProjectorOff ? 8 : 0);
            int wp = 5;
            // Each delay and time is cast to a single byte, so only its low 8 bits are sent.
            buf[wp++] = (byte)screenElevatorConfig.screenStartDelayWhenProjectorOn;
            buf[wp++] = (byte)screenElevatorConfig.screenDownTimeWhenProjectorOn;
            buf[wp++] = (byte)screenElevatorConfig.elevatorStartDelayWhenProjectorOn;
            buf[wp++] = (byte)screenElevatorConfig.elevatorDownTimeWhenProjectorOn;
            buf[wp++] = (byte)screenElevatorConfig.screenStartDelayWhenProjectorOff;
            buf[wp++] = (byte)screenElevatorConfig.screenUpTimeWhenProjectorOff;
            buf[wp++] = (byte)screenElevatorConfig.elevatorStartDelayWhenProjectorOff;
            buf[wp++] = (byte)screenElevatorConfig.elevatorUpTimeWhenProjectorOff;

            SetChecksum(buf);
            bool ret = WritePacket(buf);

            this.screenElevatorConfig = screenElevatorConfig;

            return ret;
        }

        #region Streaming material (received via serial port/USB without ZALBEFEN)
        /// <summary>
        /// Builds only the parameter bytes and passes them to SendIWBRequest with no 0x0C/0xFF
        /// header. Here maxDuration is written high byte first: 600 (0x0258) goes out as 02 58. The
        /// argument is not copied into the streamingConfig field.
        /// </summary>
        public bool SetStreamingConfiguration(StreamingConfiguration streamingConfig)
        {
            byte[] buf = new byte[256];
            int wp = 0;
            buf[wp++] = (byte)(streamingConfig.isStreamingRecordingAllowed ? 1 : 0);
            buf[wp++] = (byte)(streamingConfig.maxDuration >> 8);
            buf[wp++] = (byte)streamingConfig.maxDuration;
            buf[wp++] = (byte)streamingConfig.videoQuality;
            buf[wp++] = (byte)streamingConfig.audioQuality;
            buf[wp++] = (byte)streamingConfig.countDownSeconds;
            // The 256-byte scratch buffer is trimmed to the six bytes written, so the request
            // carries no trailing zeros.
            Array.Resize(ref buf, wp);
            bool ret = SendIWBRequest(IWB_RequestMessage.STREAMING_CONFIGURATION, buf);

            return ret;
        }
        public int GetStreamingRecordingCountDownSeconds() { return streamingConfig.countDownSeconds; }
        /// <summary>
        /// Changes one field of the cached streamingConfig and resends the whole cached
        /// configuration. Its other fields must therefore already hold the values meant for the
        /// device.
        /// </summary>
        public bool SetStreamingRecordingCountDownSeconds(int countDownSeconds)
        {
            streamingConfig.countDownSeconds = countDownSeconds;
            return SetStreamingConfiguration(streamingConfig);
        }
        #endregion
        
        #region Subtitle material (received via serial port/USB without ZALBEFEN)
        /// <summary>
        /// Builds the subtitle and logo overlay frame (code 0x61). It has one enable byte and then
        /// seven bytes each for the logo and the title. wp ends at 19, so the length byte is 20.
        /// </summary>
        public bool SetStreamingOSDConfiguration(StreamingOSDConfiguration streamingOSDConfig)
        {
            byte[] buf = new byte[240];

            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x61; //WRITE_SUB_TITLE_SETUP;

            int wp = 4;

            buf[wp++] = (byte)(streamingOSDConfig.isOSDEnabled ? 1 : 0);

            buf[wp++] = (byte)(streamingOSDConfig.logo.isEnabled ? 1 : 0);
            buf[wp++] = (byte)streamingOSDConfig.logo.leftMargin;
            buf[wp++] = (byte)streamingOSDConfig.logo.topMargin;
            buf[wp++] = (byte)streamingOSDConfig.logo.rightMargin;
            buf[wp++] = (byte)streamingOSDConfig.logo.bottomMargin;
            buf[wp++] = (byte)streamingOSDConfig.logo.horzPosition;
            buf[wp++] = (byte)streamingOSDConfig.logo.vertPosition;

            buf[wp++] = (byte)(streamingOSDConfig.title.isEnabled ? 1 : 0);
            buf[wp++] = (byte)streamingOSDConfig.title.leftMargin;
            buf[wp++] = (byte)streamingOSDConfig.title.topMargin;
            buf[wp++] = (byte)streamingOSDConfig.title.rightMargin;
            buf[wp++] = (byte)streamingOSDConfig.title.bottomMargin;
            buf[wp++] = (byte)streamingOSDConfig.title.horzPosition;
            buf[wp++] = (byte)streamingOSDConfig.title.vertPosition;

            buf[0] = (byte)(wp + 1);
            SetChecksum(buf);

            bool ret = WritePacket(buf);
            this.streamingOSDConfig = streamingOSDConfig;

            // After the write, and whatever its result, the new configuration is stored and
            // StreamingOSDConfigurationGot is raised on the calling thread if it has subscribers.
            if (StreamingOSDConfigurationGot != null)
            {
                StreamingOSDConfigurationGot(this, streamingOSDConfig);
            }

            return ret;
        }

        /// <summary>
        /// Fixed 6-byte frame: byte 4 carries the AccessFrom value and byte 5 is left for
        /// SetChecksum.
        /// </summary>
        public bool SendStreamingOSDImageAccessMessage(AccessFrom from)
        {
            byte[] buf = new byte[6];
            buf[0] = 0x06;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x62; //IMAGE_ACCESS;
            buf[4] = (byte)from;

            SetChecksum(buf);
            bool ret = WritePacket(buf);
            return ret;
        }
        #endregion

        /// <summary>
        /// Start sends five parameter bytes: the StreamingRecording value followed by 0, 0, 1, 0.
        /// Stop sends a single 0. The parameters are trimmed to what was written, and the request's
        /// result is not returned.
        /// </summary>
        public void SendStreamingControlMessage(StartStop startStop, StreamingRecording streamingRecording)
        {
            IWB_RequestMessage cmd;
            byte[] param = new byte[256];
            int wp = 0;

            if (startStop == StartStop.Start)
            {
                cmd = IWB_RequestMessage.START_STREAMING;
                param[wp++] = (byte)streamingRecording;
                param[wp++] = 0;
                param[wp++] = 0;
                param[wp++] = 1;
                param[wp++] = 0;
            }
            else
            {
                cmd = IWB_RequestMessage.STOP_STREAMING;
                param[wp++] = 0;
            }
            Array.Resize(ref param, wp);
            SendIWBRequest(cmd, param);
        }
    

        /// <summary>
        /// Sends the auto-display flag and four template IDs, one byte each, as a five-byte request
        /// payload.
        /// </summary>
        public bool SetIWBConfiguration(IWBConfiguration iwbConfig)
        {
            byte[] buf = new byte[256];
            int wp = 0;
            buf[wp++] = (byte)(iwbConfig.autoDisplayConfig ? 1 : 0);
            buf[wp++] = (byte)iwbConfig.defaultDisplayTemplateID;
            buf[wp++] = (byte)iwbConfig.lecturerDisplayTemplateID;
            buf[wp++] = (byte)iwbConfig.writingDisplayTemplateID;
            buf[wp++] = (byte)iwbConfig.studentDisplayTemplateID;
            Array.Resize(ref buf, wp);
            bool ret = SendIWBRequest(IWB_RequestMessage.DISPLAY_CONFIGURATION, buf);

            return ret;
        }

        /// <summary>
        /// Fixed 7-byte frame with PIP size in byte 4 and PIP position in byte 5. Byte 6 is left
        /// for SetChecksum.
        /// </summary>
        public bool SetStreamingDisplayConfiguration(StreamingDisplayConfiguration streamingDisplayConfig)
        {
            byte[] buf = new byte[7];
            buf[0] = 7;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x68; //WRITE_PIP_SIZE_POSITION;

            int wp = 4;
            buf[wp++] = (byte)streamingDisplayConfig.pipSize;
            buf[wp++] = (byte)streamingDisplayConfig.pipPosition;
            SetChecksum(buf);

            bool ret = WritePacket(buf);

            this.streamingDisplayConfig = streamingDisplayConfig;

            return ret;
        }


        /// <summary>
        /// Writes a length-prefixed string at index and returns the number of bytes used. Null
        /// writes a single 0 and returns 1. Otherwise the string is cut to max characters and each
        /// char's low byte is kept; for example, "abc" becomes 3, 'a', 'b', 'c' and the method
        /// returns 4. The caller must size the array for max + 1 bytes from index.
        /// </summary>
        private int CopyStringToBytes(string str, byte[] bytes, int index, int max)
        {
            int len = 0;
            if (str == null)
            {
                bytes[index++] = 0;
            }
            else
            {
                len = (str.Length > max ? max : str.Length);
                bytes[index++] = (byte)(len);
                for (int i = 0; i < len; i++)
                {
                    bytes[index++] = (byte)str[i];
                }
            }
            return len + 1;
        }



        /// <summary>
        /// Sends serial settings and up to 24 codes in a fixed 37-byte frame (code 0x54). wp ends
        /// at 36, leaving byte 36 for SetChecksum. The baud rate is little-endian as in
        /// SetProjectorConfiguration, and codes must not be null. The write result is ignored.
        /// </summary>
        public void TestProjectorCommand(int baudrate, ProjectorDataBits dataBits, ProjectorParityBit parityBit, ProjectorStopBits stopBits, byte[] codes)
        {
            byte[] buf = new byte[37];
            buf[0] = 37;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x54; //WRITE_EMULATION_CODE;

            int wp = 4;
            buf[wp++] = (byte)baudrate;
            buf[wp++] = (byte)(baudrate >> 8);
            buf[wp++] = (byte)(baudrate >> 16);
            buf[wp++] = (byte)(baudrate >> 24);
            buf[wp++] = (byte)dataBits;
            buf[wp++] = (byte)parityBit;
            buf[wp++] = (byte)stopBits;
            buf[wp++] = (byte)(codes.Length > 24 ? 24 : codes.Length);
            for (int i = 0; i < 24; i++)
            {
                if (i < codes.Length)
                    buf[wp] = codes[i];
                else
                    buf[wp] = 0;
                wp++;
            }
            SetChecksum(buf);

            WritePacket(buf);
        }

        /// <summary>
        /// Asks the controller to start learning IR for the given command; the command value is the
        /// parameter.
        /// </summary>
        public void StartIRLearning(ProjectorCommand projectorCommand)
        {
            SendCommand(Command.START_IR_LEARNING, (byte)projectorCommand);
        }

        /// <summary>
        /// Sends the delete request and clears the cached IR data for that command without waiting
        /// for any reply.
        /// </summary>
        public void DeleteIRData(ProjectorCommand projectorCommand)
        {
            SendCommand(Command.DELETE_IR_DATA, (byte)projectorCommand);
            this.irData[(int)projectorCommand] = null;
        }

        /// <summary>
        /// Sends IR data in chunks of at most 232 bytes, so each frame is at most 7 + 232 + 1 = 240
        /// bytes, the buffer size. The first frame has marker 0 in byte 4 and the total length in
        /// bytes 5 and 6, low byte first. Later frames have marker 1, the offset in byte 5 and the
        /// chunk length in byte 6. For example, 300 bytes goes out as 232 bytes, then 68 bytes at
        /// offset 232. Empty data sends one frame with no data bytes.
        /// </summary>
        public void TestIRData(byte[] data)
        {
            byte[] buf = new byte[240];
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x55; //WRITE_TEMP_IR_DATA;

            buf[4] = 0;
            buf[5] = (byte)data.Length;
            buf[6] = (byte)(data.Length >> 8);
            int len = 232;
            if (len > data.Length) len = data.Length;
            Buffer.BlockCopy(data, 0, buf, 7, len);
            buf[0] = (byte)(7 + len + 1);
            SetChecksum(buf);
            bool ret = WritePacket(buf);

            int remainder = data.Length - len;
            int offset = len;
            // The same buffer is reused for each chunk; only the first 7 + len bytes count,
            // because byte 0 is rewritten with the new length.
            while (remainder > 0)
            {
                buf[1] = 0x0C;
                buf[2] = 0xFF;
                buf[3] = 0x55; //WRITE_TEMP_IR_DATA;

                buf[4] = 1;
                buf[5] = (byte)(offset);
                len = remainder;
                int max = 232;
                if (len > max) len = max;
                buf[6] = (byte)len;
                Buffer.BlockCopy(data, offset, buf, 7, len);
                offset += len;
                remainder -= len;
                buf[0] = (byte)(7 + len + 1);
                SetChecksum(buf);
                ret = WritePacket(buf);
            }
        }

        /// <summary>
        /// Null data is handled as a delete and always returns true. Otherwise the first frame
        /// carries the command in byte 5 and the 16-bit total length in bytes 6 and 7, so its data
        /// starts at byte 8 and is capped at 231 bytes to keep the frame at 240.
        /// </summary>
        public bool SetIRData(ProjectorCommand projectorCommand, byte[] data)
        {
            bool ret = true;

            if (data == null)
            {
               DeleteIRData(projectorCommand);
               return ret;
            }

            byte[] buf = new byte[240];
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x53; //WRITE_PROJECTOR_IR_DATA;

            buf[4] = 0;
            buf[5] = (byte)projectorCommand;
            buf[6] = (byte)data.Length;
            buf[7] = (byte)(data.Length >> 8);
            int len = 231;
            if (len > data.Length) len = data.Length;
            Buffer.BlockCopy(data, 0, buf, 8, len);
            buf[0] = (byte)(8 + len + 1);
            SetChecksum(buf);

            // Continuation frames use the same layout as TestIRData, with no command byte. They
            // are sent only if the first frame was written, and the loop stops at the first failed
            // write, returning false.
            if (WritePacket(buf))
            {
                int remainder = data.Length - len;
                int offset = len;
                while (remainder > 0)
                {
                    buf[1] = 0x0C;
                    buf[2] = 0xFF;
                    buf[3] = 0x53; //WRITE_PROJECTOR_IR_DATA;

                    buf[4] = 1;
                    buf[5] = (byte)(offset);
                    len = remainder;
                    int max = 232;
                    if (len > max) len = max;
                    buf[6] = (byte)len;
                    Buffer.BlockCopy(data, offset, buf, 7, len);
                    offset += len;
                    remainder -= len;
                    buf[0] = (byte)(7 + len + 1);
                    SetChecksum(buf);
                    if (!WritePacket(buf))
                    {
                        ret = false;
                        break;
                    }
                }
            }
            else
                ret = false;

            // The data is cached for the command even when a write failed.
            this.irData[(int)projectorCommand] = data;

            return ret;
        }

        /// <summary>
        /// Sends the USB memory check request and then resets countRMSUSBCheck to zero.
        /// </summary>
        public void CheckRMSUSBMemory(RMSUSBCheckingItem item)
        {
            SendCommand(Command.CHECK_RMS_USB_MEMORY, (byte)item);
            countRMSUSBCheck = 0;
        }
        public void StartRMSUpdate(RMSUSBUpdateItem item)
        {
            SendCommand(Command.START_RMS_FIRMWARE_UPDATE, (byte)item);
        }

        /// <summary>
        /// The year is sent as an offset from 2000 in one byte, so 2024 goes out as 24. The month,
        /// day and time fields follow one byte each, and byte 10 is left for SetChecksum.
        /// </summary>
        public void SetClock(DateTime dateTime)
        {
            byte[] buf = new byte[11];
            buf[0] = 11;
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x65; //WRITE_DATE_TIME;
            int wp = 4;
            buf[wp++] = (byte)(dateTime.Year - 2000);
            buf[wp++] = (byte)dateTime.Month;
            buf[wp++] = (byte)dateTime.Day;
            buf[wp++] = (byte)dateTime.Hour;
            buf[wp++] = (byte)dateTime.Minute;
            buf[wp++] = (byte)dateTime.Second;
            SetChecksum(buf);
            WritePacket(buf);
        }

        /// <summary>
        /// The payload begins with a fixed 0, followed by maxDuration high byte first and then one
        /// byte each for video and audio quality.
        /// </summary>
        public bool SetRecordingConfiguration(RecordingConfiguration recordingConfig)
        {
            byte[] buf = new byte[256];
            int wp = 0;
            buf[wp++] = 0;
            buf[wp++] = (byte)(recordingConfig.maxDuration >> 8);
            buf[wp++] = (byte)recordingConfig.maxDuration;
            buf[wp++] = (byte)recordingConfig.videoQuality;
            buf[wp++] = (byte)recordingConfig.audioQuality;
            
            Array.Resize(ref buf, wp);

            bool ret = SendIWBRequest(IWB_RequestMessage.RECORDING_CONFIGURATION, buf);

            return ret;
        }

        public void SendRecordingProfileConfigurationQuery()
        {
            SendIWBInquiry(IWB_InquiryMessage.RECORDING_PROFILE_CONFIGURATION, null);
        }
        /// <summary>
        /// Each of the three profiles takes three bytes: the frame rate, then the bitrate high byte
        /// first. For example, 4000 kbps (0x0FA0) is written as 0F A0, and the whole payload is
        /// nine bytes.
        /// </summary>
        public bool SetRecordingProfileConfiguration(RecordingProfileConfiguration recordingProfileConfig)
        {
            byte[] buf = new byte[256];
            int wp = 0;

            buf[wp++] = (byte)recordingProfileConfig.highQualityProfile.frameRate;
            buf[wp++] = (byte)(recordingProfileConfig.highQualityProfile.bitrateKbps >> 8);
            buf[wp++] = (byte)recordingProfileConfig.highQualityProfile.bitrateKbps;

            buf[wp++] = (byte)recordingProfileConfig.mediumQualityProfile.frameRate;
            buf[wp++] = (byte)(recordingProfileConfig.mediumQualityProfile.bitrateKbps >> 8);
            buf[wp++] = (byte)recordingProfileConfig.mediumQualityProfile.bitrateKbps;

            buf[wp++] = (byte)recordingProfileConfig.lowQualityProfile.frameRate;
            buf[wp++] = (byte)(recordingProfileConfig.lowQualityProfile.bitrateKbps >> 8);
            buf[wp++] = (byte)recordingProfileConfig.lowQualityProfile.bitrateKbps;

            Array.Resize(ref buf, wp);

            bool ret = SendIWBRequest(IWB_RequestMessage.RECORDING_PROFILE_CONFIGURATION, buf);

            return ret;
        }

        /// <summary>
        /// Sends the server setup (code 0x64): the four IP bytes, the port low byte first, then the
        /// path length-prefixed and cut to 128 characters. With a 128-character path wp reaches
        /// 139, so the length byte is 140, within the 240-byte buffer. ipAddress must have at least
        /// four bytes.
        /// </summary>
        public bool SetFileTransferConfiguration(FileTransferConfiguration fileTransferConfig)
        {
            byte[] buf = new byte[240];
            buf[1] = 0x0C;
            buf[2] = 0xFF;
            buf[3] = 0x64; //WRITE_SERVER_SETUP;

            int wp = 4;
            buf[wp++] = fileTransferConfig.ipAddress[0];
            buf[wp++] = fileTransferConfig.ipAddress[1];
            buf[wp++] = fileTransferConfig.ipAddress[2];
            buf[wp++] = fileTransferConfig.ipAddress[3];
            buf[wp++] = (byte)fileTransferConfig.port;
            buf[wp++] = (byte)(fileTransferConfig.port >> 8);
            wp += CopyStringToBytes(fileTransferConfig.path, buf, wp, 128);
            buf[0] = (byte)(wp + 1);
            SetChecksum(buf);

            bool ret = WritePacket(buf);

            // The cache is updated only after a successful write. The IP bytes are copied into the
            // cache's own array, created if missing, so later changes to the caller's array do not
            // reach it.
            if (ret)
            {
                if (this.fileTransferConfig.ipAddress == null) this.fileTransferConfig.ipAddress = new byte[4];
                fileTransferConfig.ipAddress.CopyTo(this.fileTransferConfig.ipAddress, 0);
                this.fileTransferConfig.port = fileTransferConfig.port;
                this.fileTransferConfig.path = fileTransferConfig.path;
            }
            return ret;
        }

        public void EraseRecordingFiles()
        {
            SendCommand(Command.DELETE_ALL_RECORDING_FILES, 0);
        }
        /// <summary>
        /// Moves the recording file at the given index; the index goes out as one byte.
        /// </summary>
        public void MoveToUSBMemory(int index)
        {
            SendCommand(Command.MOVE_RECORDING_FILE_TO_USB, (byte)index);
        }
        public void GetMovingRecordingFileStatus()
        {
            SendCommand(Command.GET_MOVING_RECORDING_FILE_STATUS, 0);
        }
        public void SelectDeviceLinkToExternalUSB(bool external)
        {
            SendCommand(Command.SELECT_DEVICE_LINK_TO_EXTERNAL_USB, (byte)(external ? 1 : 0));
        }

        public void ScanWiFiAP()
        {
            SendIWBRequest(IWB_RequestMessage.START_WIFI_SCAN, null);
        }
        /// <summary>
        /// The payload is the access point index byte followed by the password, length-prefixed and
        /// cut to 32 characters; a null password is sent as a zero length.
        /// </summary>
        public void ConnectWiFiAP(int indexAP, string password)
        {
            byte[] buf = new byte[256];
            int wp = 0;
            buf[wp++] = (byte)indexAP;
            wp += CopyStringToBytes(password, buf, wp, 32);
            Array.Resize(ref buf, wp);
            SendIWBRequest(IWB_RequestMessage.CONNECT_WIFI_AP, buf);
        }

        /// <summary>
        /// Sends the update file inquiry and then resets countIWBUSBCheck to zero.
        /// </summary>
        public void CheckIWBUSBMemory()
        {
            SendIWBInquiry(IWB_InquiryMessage.APP_UPDATE_FILE_INFO, null);
            countIWBUSBCheck = 0;
        }

        public void StartIWBApplicationUpdate()
        {
            SendIWBRequest(IWB_RequestMessage.START_APP_UPDATE, null);
        }

        public void SendCameraConfigurationQuery()
        {
            SendCommand(Command.GET_CAMERA_CONFIGURATION, 0);
        }

        public void SendStreamingDisplayConfigurationQuery()
        {
            SendCommand(Command.GET_STREAMING_DISPLAY_CONFIGURATION, 0);
        }

        public void SendPIPConfigurationQuery()
        {
            SendCommand(Command.GET_PIP_CONFIGURATION, 0);
        }

        /// <summary>
        /// Fixed 10-byte frame where byte 4 stays 0. The baud rate is sent in units of 100, low
        /// byte first: 9600 becomes 96 (0x60, 0x00) and 38400 becomes 384 (0x80, 0x01). Byte 9 is
        /// left for SetChecksum, and the write result is ignored.
        /// </summary>
        public void SetCameraConfiguration(CameraConfiguration cameraConfig)
        {
            byte[] buf = new byte[] { 10, 0x0C, 0xFF
                , 0x5D, 0, 0, 0, 0, 0, 0 }; //WRITE_CAMERA_SETUP

            buf[5] = (byte)cameraConfig.indexProtocol;
            buf[6] = (byte)(cameraConfig.baudrate / 100);
            buf[7] = (byte)(cameraConfig.baudrate / 100 >> 8);
            buf[8] = (byte)cameraConfig.indexPort;

            SetChecksum(buf);
            WritePacket(buf);
        }

        /// <summary>
        /// Fixed 8-byte frame: camera id, command and optional parameter in bytes 4 to 6, with byte
        /// 7 left for SetChecksum.
        /// </summary>
        public void SendCameraControl(int id, CameraControlCommand command, byte param = 0)
        {
            byte[] buf = new byte[] { 8, 0x0C, 0xFF
                , 0x5E, 0, 0, 0, 0 }; //CAMERA_CONTROL

            buf[4] = (byte)id;
            buf[5] = (byte)command;
            buf[6] = param;

            SetChecksum(buf);
            WritePacket(buf);
        }

        /// <summary>
        /// Fixed 5-byte frame whose operation code depends on the flag: 0x22 for on and 0x23 for
        /// off. Byte 4 is left for SetChecksum.
        /// </summary>
        public void SendPowerControl(bool on)
        {
            byte[] buf = new byte[] { 5, 0x0C, 0xFF
                    , 0, 0 };

            buf[3] = on ? (byte)0x22 : (byte)0x23; //SET_ROOM_PC_POWER_ON / SET_ROOM_PC_POWER_OFF

            SetChecksum(buf);
            WritePacket(buf);
        }
    }
}
