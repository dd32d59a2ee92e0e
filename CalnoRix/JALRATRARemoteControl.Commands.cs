/*
 * Builds the controller's byte packets and sends them over the shared `communications` link, saves
 * and restores the device configuration as XML, and runs a firmware update over a reopened serial
 * port. Each packet puts its total length in byte 0 and a checksum in its last byte. Most go
 * through `SetChecksum` and then `WritePacket`, which sends `packet[0]` bytes and on a send error
 * disconnects and reports it. `LoadAllConfiguration` replays the restored state to the device
 * group by group, with pauses between groups, and raises the matching events. Timer callbacks send
 * a keep-alive and one-shot IWB inquiries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Xml.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Media;

using CalnoRix.Languages;

namespace CalnoRix
{
	public partial class JALRATRARemoteControl : IDisposable, IProtocolProcessor
	{
        #region PIP

        /// <summary>
        /// Sub-command byte 0x00 selects the border setting: three colour bytes and the thickness
        /// follow, and the final zero is overwritten by `SetChecksum`.
        /// </summary>
        public void SetPIPConfiguration(Color borderColor, byte borderThickness)
        {
            byte[] packet = new byte[10]{
                10,
                0x0C, // Target
                0xff, // Source: PC
                0x36, // Command
                0x00, // Set
                borderColor.R, borderColor.G, borderColor.B, borderThickness,
                0x00
            };

            SetChecksum(packet);

            WritePacket(packet);
        }
        /// <summary>
        /// Sub-command is `indexPosition + 1`, so position 0 is sent as 1 and stays apart from the
        /// border sub-command 0x00. Each of x, y, width and height is split into two bytes, low
        /// byte first: x = 1920 (0x0780) gives packet[5] = 0x80 and packet[6] = 0x07.
        /// </summary>
        public void SetPIPConfiguration(byte indexPosition, PIPMainView mainView)
        {
            byte[] packet = new byte[14];
            packet[0] = 14; // packet size
            packet[1] = 0x0C; // Target
            packet[2] = 0xff; // Source: PC
            packet[3] = 0x36; // Command
            packet[4] = (byte)(indexPosition + 1);
            packet[5] = (byte)(mainView.x & 0xff);
            packet[6] = (byte)((mainView.x >> 8) & 0xff);
            packet[7] = (byte)(mainView.y & 0xff);
            packet[8] = (byte)((mainView.y >> 8) & 0xff);
            packet[9] = (byte)(mainView.width & 0xff);
            packet[10] = (byte)((mainView.width >> 8) & 0xff);
            packet[11] = (byte)(mainView.height & 0xff);
            packet[12] = (byte)((mainView.height >> 8) & 0xff);
            packet[13] = 0; // check-sum

            SetChecksum(packet);

            WritePacket(packet);
        }
        /// <summary>
        /// Sub-command is `indexSize + 5`, so size index 0 is sent as 0x05. Width, height and both
        /// margins go low byte first, as in the position overload. Here the position index is
        /// written to packet[9] unchanged, with no offset.
        /// </summary>
        public void SetPIPConfiguration(byte indexSize, ushort width, ushort height, byte indexPosition, ushort marginX, ushort marginY)
        {
            byte[] packet = new byte[15];
            packet[0] = 15; // packet size
            packet[1] = 0x0C; // Target
            packet[2] = 0xff; // Source: PC
            packet[3] = 0x36; // Command
            // Example: indexSize 2 gives sub-command 0x07.
            packet[4] = (byte)(indexSize + 0x05); // Size
            packet[5] = (byte)(width & 0xff);
            packet[6] = (byte)((width >> 8) & 0xff);
            packet[7] = (byte)(height & 0xff);
            packet[8] = (byte)((height >> 8) & 0xff);
            packet[9] = indexPosition;
            packet[10] = (byte)(marginX & 0xff);
            packet[11] = (byte)((marginX >> 8) & 0xff);
            packet[12] = (byte)(marginY & 0xff);
            packet[13] = (byte)((marginY >> 8) & 0xff);
            packet[14] = 0; // check-sum

            SetChecksum(packet);

            WritePacket(packet);
        }

        #endregion

        /// <summary>
        /// Sends an IWB request with no data, so the packet is 8 bytes. The send result is
        /// discarded.
        /// </summary>
        public void StartStreaming()
        {
            SendIWBRequest(IWB_RequestMessage.START_STREAMING);
        }
        public void StopStreaming()
        {
            SendIWBRequest(IWB_RequestMessage.STOP_STREAMING);
        }

        /// <summary>
        /// Uses a shorter frame than the 0x0C packets: length, the 0x12 target, the command, any
        /// parameter bytes, then the checksum. It returns false without sending when not connected,
        /// otherwise it returns what `WritePacket` reports.
        /// </summary>
        public bool SendAppsTestCommand(AppsTestCommand command, byte[] param = null)
        {
            var result = false;
            if(IsConnected)
            {
                byte[] packet;
                if(null == param)
                {
                    packet = new byte[] {
                        0x04,
                        0x12, // TV 가상리모콘
                        (byte)command,
                        0x00
                    };
                }
                else
                {
                    // With two parameter bytes the length is 6, the parameters sit at indices 3–4
                    // and the checksum at index 5.
                    packet = new byte[4 + param.Length];
                    packet[0] = (byte)(4 + param.Length);
                    packet[1] = 0x12; // TV 가상리모콘
                    packet[2] = (byte)command;
                    param.CopyTo(packet, 3);
                    packet[param.Length + 3] = 0x00;
                }

                SetChecksum(packet);

                result = WritePacket(packet);
            }
            return result;
        }

        /// <summary>
        /// Writes a snapshot of seven state fields as XML. When the target file does not exist yet,
        /// its parent directory is created first. That step is outside the try block, so an
        /// exception from it reaches the caller instead of producing false.
        /// </summary>
        public Boolean SaveAllConfiguration(String filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                // A bare file name has an empty directory part, so no directory is created for it.
                var directoryName = System.IO.Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(directoryName) && !System.IO.Directory.Exists(directoryName))
                    System.IO.Directory.CreateDirectory(directoryName);
            }
            try
            {
                var data = new ZALBEFENSettings
                {
                    zalbefenStatus = this.zalbefenStatus,
                    generalConfig = this.generalConfig,
                    audioStatus = this.audioStatus,
                    projectorConfig = this.projectorConfig,
                    projectorProtocol = this.projectorProtocol,
                    irData = this.irData,
                    screenElevatorConfig = this.screenElevatorConfig
                };

                using TextWriter writer = new StreamWriter(filename);
                // `XmlSerializer` needs `ZALBEFENSettings` and the types of its members to be
                // serializable with public members.
                var serializer = new XmlSerializer(typeof(ZALBEFENSettings));
                serializer.Serialize(writer, data);
                writer.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any serialization or file error becomes false and the exception is dropped.
                return false;
            }
        }

        /// <summary>
        /// Deserializes the file, overwrites the seven state fields and then pushes them to the
        /// device in a fixed order. If a later step throws, the method returns false, but the
        /// fields set so far keep their new values. With the 200 ms pauses, the full sequence
        /// blocks the caller for at least 1.4 s. For BLED_SW86 it stops after the audio group,
        /// having paused only once.
        /// </summary>
        public Boolean LoadAllConfiguration(String filename)
        {
            try
            {
                using TextReader reader = new StreamReader(filename);
                var serializer = new XmlSerializer(typeof(ZALBEFENSettings));
                var data = (ZALBEFENSettings)serializer.Deserialize(reader);
                this.zalbefenStatus = data.zalbefenStatus;
                this.generalConfig = data.generalConfig;
                this.audioStatus = data.audioStatus;
                this.projectorConfig = data.projectorConfig;
                this.projectorProtocol = data.projectorProtocol;
                this.irData = data.irData;
                this.screenElevatorConfig = data.screenElevatorConfig;

                // Boolean mute flags go on the wire as 1 or 0.
                SendCommand(Command.INPUT_SEL, zalbefenStatus.inputSelection);
                SendCommand(Command.GOOSENECK_VOLUME, zalbefenStatus.volumeGooseneck);
                SendCommand(Command.GOOSENECK_MUTE, (byte)(zalbefenStatus.muteGooseneck ? 1 : 0));
                SendCommand(Command.MIC1_VOLUME, zalbefenStatus.volumeMic1);
                SendCommand(Command.MIC1_MUTE, (byte)(zalbefenStatus.muteMic1 ? 1 : 0));
                SendCommand(Command.MIC2_VOLUME, zalbefenStatus.volumeMic2);
                SendCommand(Command.MIC2_MUTE, (byte)(zalbefenStatus.muteMic2 ? 1 : 0));
                SendCommand(Command.HDMI_LINE_VOLUME, zalbefenStatus.volumeHDMILine);
                SendCommand(Command.HDMI_LINE_MUTE, (byte)(zalbefenStatus.muteHDMILine ? 1 : 0));
                SelectProjector(zalbefenStatus.indexSelectedProjector);
                SelectAVPlayer(zalbefenStatus.indexSelectedAVPlayer);
                // Listeners are told of the new status only after its commands have been sent.
                if (StatusChanged != null)
                {
                    StatusChanged(this, zalbefenStatus);
                }

                // BLED-SW86 has no general, projector and screen/elevator configuration (never got: nothing to send)
                if (_controllerModel != ControllerModel.BLED_SW86)
                {
                    Thread.Sleep(200);
                    SetGeneralConfiguration(generalConfig);
                    if (GeneralConfigurationGot != null)
                    {
                        GeneralConfigurationGot(this, generalConfig);
                    }
                }

                Thread.Sleep(200);
                // `audioStatus` needs at least `_numofAudioSource` entries. A shorter array throws
                // `IndexOutOfRangeException`, which the outer catch turns into false.
                for (int index = 0; index < _numofAudioSource; index++)
                {
                    byte srcIndex = (byte)index;
                    SendCommandEx(Command.AUDIO_VOLUME, srcIndex, audioStatus[index].volume);
                    SendCommandEx(Command.AUDIO_BASS, srcIndex, audioStatus[index].bass);
                    SendCommandEx(Command.AUDIO_MIDDLE, srcIndex, audioStatus[index].middle);
                    SendCommandEx(Command.AUDIO_TREBLE, srcIndex, audioStatus[index].treble);
                    // Use MSB(bit7) as a flag for "use default volume"
                    byte defaultVolumeWithFlag = (byte)(audioStatus[index].defaultVolume | (audioStatus[index].usesDefaultVolume ? 0x80 : 0));
                    // Example: defaultVolume 40 (0x28) with the flag set is sent as 0xA8.
                    SendCommandEx(Command.AUDIO_DEFAULT_VOLUME, srcIndex, defaultVolumeWithFlag);
                    SendCommandEx(Command.AUDIO_MUTE, srcIndex, (byte)(audioStatus[index].mute ? 1 : 0));
                }
                if (AudioStatusChanged != null)
                {
                    AudioStatusChanged(this, audioStatus);
                }

                // BLED_SW86 has no projector or screen/elevator settings, so loading ends here as
                // a success.
                if (_controllerModel == ControllerModel.BLED_SW86)
                {
                    reader.Close();
                    return true;
                }

                Thread.Sleep(200);
                SetProjectorConfiguration(projectorConfig);
                if (ProjectorConfigurationGot != null)
                {
                    ProjectorConfigurationGot(this, projectorConfig);
                }

                Thread.Sleep(200);
                // The loop runs once per name in `ProjectorCommand` and casts the index back to
                // that enum. This relies on the enum values being 0 to n−1, and on
                // `projectorProtocol` holding at least that many entries.
                for (int index = 0; index < Enum.GetNames(typeof(ProjectorCommand)).Length; index++)
                {
                    SetProjectorProtocol((ProjectorCommand)index, projectorProtocol[index]);
                    if (ProjectorProtocolGot != null)
                    {
                        ProjectorProtocolGot(this, (ProjectorCommand)index, projectorProtocol[index]);
                    }
                }

                Thread.Sleep(200);
                // Same indexing rule as the protocol loop; `irData` needs one entry per
                // `ProjectorCommand` name.
                for (int index = 0; index < Enum.GetNames(typeof(ProjectorCommand)).Length; index++)
                {
                    SetIRData((ProjectorCommand)index, irData[index]);
                    if (IRDataGot != null)
                    {
                        IRDataGot(this, (ProjectorCommand)index, irData[index]);
                    }
                }

                Thread.Sleep(200);
                SetScreenElevatorConfiguration(screenElevatorConfig);
                if (ScreenElevatorConfigurationGot != null)
                {
                    ScreenElevatorConfigurationGot(this, screenElevatorConfig);
                }
                Thread.Sleep(200);
                reader.Close();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Hands back the current `fileTransferConfig` through the `ref` parameter and sends
        /// nothing to the device.
        /// </summary>
        public void GetFileTransferConfiguration(ref FileTransferConfiguration config)
        {
            config = fileTransferConfig;
        }

        /// <summary>
        /// Only sends the request, with parameter 0; it does not wait for a reply.
        /// </summary>
        public void GetRecordingDiskInformation()
        {
            SendCommand(Command.GET_RECORDING_DISK_INFORMATION);
        }

        /// <summary>
        /// Sets `isUpdating` and turns off the keep-alive, then sends the device into update mode
        /// and closes the link. It then opens the serial port again at 115200 8N1 and sends the
        /// file with YMODEM. The result is true only when `Ymodem.Send` returns true. Nothing
        /// happens when the device is not connected. This method does not set `shouldCheckAlive`
        /// back to true.
        /// </summary>
        public Boolean UpdateFirmware(String filename, Boolean forRMSMicom, BackgroundWorker updateWorker)
        {
            Boolean result = false;

            if (IsConnected)
            {
                isUpdating = true;
                this.shouldCheckAlive = false;
                Thread.Sleep(1200);

                // Records the ports that exist before the update, minus the current one.
                // `RetrieveCDCComPort` gets this list when the device comes back.
                var ports = Utilities.ScanSerialPort();
                ports.Remove(serialPortName);

                // 업데이트 모드로 진입
                byte[] packet = { 0x03, (byte)(forRMSMicom ? 0x45 : 0x44), 0x00 };
                // Example: 0x03 + 0x44 = 0x47, so the checksum is 0x100 − 0x47 = 0xB9, and the
                // three bytes add up to 0 modulo 256.
                packet[2] = (byte)(0x100 - (packet[0] + packet[1]));
                communications.SendData(packet, 0, 3);
                // Waits for the write to finish before disconnecting, so the update-mode command
                // is fully sent before the port closes.
                communications.WaitForWriteComplete(200);

                // 시리얼 포트를 닫습니다.
                communications.Disconnect(true);

                var serialPort = new SerialPort(serialPortName, 115200, Parity.None, 8, StopBits.One);
                serialPort.Handshake = Handshake.None;
                if (_isPortTypeCDC)
                {
                    // Each attempt waits 4 s first. The counter allows five open attempts, so up
                    // to about 20 s. After the fifth failure `isUpdating` is cleared and the
                    // update is dropped.
                    int nTryToOpenPort = 0;
                    while (true)
                    {
                        Thread.Sleep(4000);
                        // An empty result keeps the current port name; any other name replaces it
                        // before `Open`.
                        var newPortName = RetrieveCDCComPort(ports);
                        if (newPortName != "")
                        {
                            if (newPortName != serialPortName)
                                serialPort.PortName = newPortName;
                        }
                        try
                        {
                            serialPort.Open();
                            break;
                        }
                        catch
                        {
                            if (4 == nTryToOpenPort)
                            {
                                isUpdating = false;
                                break;
                            }
                        }
                        nTryToOpenPort++;
                    }
                }
                else
                {
                    // An exception from `Open` on this path is not caught in this method, and
                    // `isUpdating` stays true.
                    serialPort.Open();
                    Thread.Sleep(2000);
                }
                // `isUpdating` is false here only when the CDC port could not be opened, and then
                // no file is sent.
                if (isUpdating)
                {
                    if (serialPort.IsOpen)
                    {
                        try
                        {
                            // Drops bytes received before the transfer, so the YMODEM exchange
                            // reads only new data.
                            serialPort.DiscardInBuffer();
                            IUpdateComm update_comm = new SerialUpdateComm(serialPort, updateWorker);
                            Ymodem ymodem = new Ymodem(update_comm);
                            result = ymodem.Send(filename);
                            serialPort.Close();
                            serialPort.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // On an exception the port is disposed and `result` keeps its earlier
                            // value, false.
                            serialPort.Dispose();
                        }
                        isUpdating = false;
                    }
                }
                // Raised after every attempt made while connected, whether or not the update
                // succeeded.
                if (ConnectionStatusChanged != null)
                {
                    ConnectionStatusChanged(this, this.ConnectionStatus);
                }
            }

            return result;
        }

        #region Commands

        /// <summary>
        /// Six-byte frame: length, target 0x0C, source 0xff, command, one parameter (default 0),
        /// checksum.
        /// </summary>
        void SendCommand(Command command, byte param = 0)
        {
            byte[] packet = {
                0x06,
                0x0C, // Target
                0xff, // Source: PC
                (byte)command,
                param,
                0x00
            };
            SetChecksum(packet);

            WritePacket(packet);
        }

        /// <summary>
        /// Seven-byte frame like `SendCommand`, but with two parameter bytes; the audio commands
        /// use the first as the source index.
        /// </summary>
        void SendCommandEx(Command command, byte param1, byte param2)
        {
            byte[] packet = {
                0x07,
                0x0C, // Target
                0xff, // Source: PC
                (byte)command,
                param1, param2,
                0x00
            };
            SetChecksum(packet);

            WritePacket(packet);
        }

        /// <summary>
        /// IWB request frame with command 0x70. Byte 4 is a message ID taken from `iwbMessageID`,
        /// which is incremented after each use and wraps from 255 to 0. Byte 6 stays zero.
        /// </summary>
        Boolean SendIWBRequest(IWB_RequestMessage message, byte[] data = null)
        {
            byte[] packet = {
                0x08,
                0x0C, // Target
                0xff, // Source: PC
                0x70, // Command
                iwbMessageID++,
                (byte)message,
                0x00,
                0x00
            };
            // Extra data grows the array. The copy starts at index 7, over the old checksum slot,
            // so the checksum moves to the new last byte. Example: 3 data bytes give length 11,
            // data at indices 7–9 and the checksum at index 10.
            if (data != null)
            {
                var new_size = packet.Length + data.Length;
                packet[0] = (byte)new_size;
                Array.Resize(ref packet, new_size);
                Array.Copy(data, 0, packet, 8 - 1, data.Length);
            }
            SetChecksum(packet);

            return WritePacket(packet);
        }

        /// <summary>
        /// Same layout as `SendIWBRequest` but with command 0x72, and it shares the same
        /// `iwbMessageID` counter.
        /// </summary>
        Boolean SendIWBInquiry(IWB_InquiryMessage message, byte[] data = null)
        {
            byte[] packet = {
                0x08,
                0x0C, // Target
                0xff, // Source: PC
                0x72, // Command
                iwbMessageID++,
                (byte)message,
                0x00,
                0x00
            };
            if (data != null)
            {
                var new_size = packet.Length + data.Length;
                packet[0] = (byte)new_size;
                Array.Resize(ref packet, new_size);
                Array.Copy(data, 0, packet, 8 - 1, data.Length);
            }
            SetChecksum(packet);

            return WritePacket(packet);
        }

        /// <summary>
        /// Same layout with command 0x75; it also draws from the shared message-ID counter.
        /// </summary>
        Boolean SendIWBNotification(IWB_NotificationMessage message, byte[] data = null)
        {
            byte[] packet = {
                0x08,
                0x0C, // Target
                0xff, // Source: PC
                0x75, // Command
                iwbMessageID++,
                (byte)message,
                0x00,
                0x00
            };
            if (data != null)
            {
                var new_size = packet.Length + data.Length;
                packet[0] = (byte)new_size;
                Array.Resize(ref packet, new_size);
                Array.Copy(data, 0, packet, 8 - 1, data.Length);
            }
            SetChecksum(packet);

            return WritePacket(packet);
        }

        /// <summary>
        /// Adds up bytes 0 to length−2, wrapping modulo 256, and stores the two's complement so the
        /// whole packet sums to 0. The length comes from `packet[0]`, not from the array's size.
        /// Example: keep-alive bytes 0x03 and 0x09 sum to 0x0C, giving a checksum of 0xF4. A sum of
        /// 0 gives 0x100, which the byte cast turns into 0.
        /// </summary>
        private void SetChecksum(byte[] packet)
        {
            byte sum = 0;
            var length = packet[0] - 1;
            for (int i = 0; i < length; i++)
            {
                sum += packet[i];
            }
            packet[length] = (byte)(0x100 - sum);
        }

        private Boolean WritePacket(byte[] packet)
        {
            try
            {
                // Only `packet[0]` bytes are sent, so the length byte must match the real frame
                // size.
                communications.SendData(packet, 0, packet[0]);
            }
            catch
            {
                // Any send failure disconnects first and then shows a modal error, so the caller
                // gets false only after the user has dismissed the message.
                Disconnect();
                MainWindow.ShowMessageBox(Texts.Error, "연결이 해제 되었습니다.\n연결 포트를 확인하시고 다시 연결해 주시기 바랍니다.",
                                          MessageBoxImage.Error, MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        #endregion // Commands

        #region Event Handlers

        /// <summary>
        /// Periodic keep-alive, sent only for a connected serial link while checking is on. Every
        /// keep-alive sent adds one to `countNoResponse`, and this callback never lowers it. When
        /// the count reaches 3 the link is closed and an error is shown. All exceptions are
        /// swallowed.
        /// </summary>
        void TimerCallback_CheckAliveTimeout(Object state)
        {
            try
            {
                if (shouldCheckAlive &&
                    ConnectionType == ConnectionType.Serial &&
                    ConnectionStatus == ConnectionStatus.Connected)
                {
                    // Three-byte keep-alive with command 0x09; its checksum is filled in below.
                    byte[] packet = { 0x03, 0x09, 0x00 };
                    SetChecksum(packet);
                    if (WritePacket(packet))
                    {
                        countNoResponse++;
                        if (countNoResponse > 2)
                        {
                            Disconnect();
                            MainWindow.ShowMessageBox(Texts.Error, "연결이 해제 되었습니다.\n다시 연결해 주시기 바랍니다.",
                                                      MessageBoxImage.Error, MessageBoxButton.OK);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// One-shot callback: its own timer arrives as `state`, so it disposes that timer and
        /// clears `timerWaitIWBServiceReady`. It then asks for the service-ready state, but only
        /// while connected and not updating firmware.
        /// </summary>
        void TimerCallback_WaitIWBServiceReadyTimeout(Object state){
            try
            {
                var timer = (Timer)state;
                timer.Dispose();
                timerWaitIWBServiceReady = null;
                if (IsConnected && !isUpdating)
                {
                    SendIWBInquiry(IWB_InquiryMessage.SERVICE_READY);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// One-shot callback: it disposes its own timer, clears `timerRecheckIWBUSBMemory` and,
        /// while connected, asks for the app update file information. Unlike the service-ready
        /// callback it does not check `isUpdating`.
        /// </summary>
        void TimerCallback_RecheckIWBUSBMemoryTimeout(Object state)
        {
            try
            {
                var timer = (Timer)state;
                timer.Dispose();
                timerRecheckIWBUSBMemory = null;
                if (IsConnected)
                {
                    SendIWBInquiry(IWB_InquiryMessage.APP_UPDATE_FILE_INFO);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion // Event Handlers
    }
}
