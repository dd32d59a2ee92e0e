/*
 * Decodes frames received from a controller, turns them into shared state and events, and drives a
 * start-up query chain by sending the next request as each answer arrives. Byte 0 acts as the
 * frame length and decides both dispatch and which optional trailing fields are present. Byte 1 is
 * the packet type, and in answers byte 3 names the command being answered. Once a version frame
 * identifies the model, most models are walked through status, general configuration, audio, MAC
 * address, IP configuration, projector, screen/elevator and IR data answers, with each handler
 * requesting the next. Decoded values are kept in fields such as zalbefenStatus, generalConfig and
 * recordingDiskInfo, and later answers build on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace CalnoRix
{
	public partial class JALRATRARemoteControl : IDisposable, IProtocolProcessor
	{
		/// <summary>
		/// Dispatches one received frame on its length byte and type byte. Handlers read fixed
		/// offsets, so the caller must pass an array at least as long as the offsets the matching
		/// handler reads.
		/// </summary>
		void ProcessPacket(byte[] packet)
		{
			// A three-byte frame is a bare acknowledgement, a shorter frame is dropped, and a
			// longer frame carries a payload that is dispatched on byte 1.
			switch (packet[0])
			{
			case 3:
				switch (packet[1])
				{
				case (byte)PacketType.PACKET_RESPONSE:
					// An acknowledgement restarts countNoResponse from zero; error frames are
					// accepted but change nothing.
					countNoResponse = 0;
					break;
					
				case (byte)PacketType.PACKET_ERROR:
					break;
				}
				break;
				
			default:
				// Frames of length 0 to 2 cannot hold a type and a command code, so they are
				// ignored.
				if (packet[0] < 3)
					break;

				switch (packet[1])
				{
				//Controller : UWC, ZALBEFEN
				case (byte)PacketType.PACKET_STATUS:
					// Only a seven-byte status frame is handled. It records from packet[3] whether
					// the port is CDC, then asks for the firmware version, which continues the
					// handshake in the version case below.
					switch (packet[0])
					{
					case 7:
						// ID acquired event
						_isPortTypeCDC = (packet[3] != 0);		// For USB data termination control

						SendCommand(Command.GET_VERSION);

						break;
					}
					break;
					
				case (byte)PacketType.PACKET_VERSION:
					// The first version frame on a link completes the connection. It clears the
					// no-response count, turns the alive check off until a known model sets
					// shouldCheckAlive again, and makes timerCheckAlive fire after 1000 ms and
					// then every 1000 ms.
					if(this.ConnectionStatus != ConnectionStatus.Connected)
					{
						communications.EstablishConnection();
						countNoResponse = 0;
						shouldCheckAlive = false;
						timerCheckAlive.Change(1000, 1000);
					}

					// VERSION acquired event
					if (FirmwareVersionGot != null)
					{
						// packet[2] and packet[3] are the two version bytes; the model checks
						// below compare against these same bytes.
						FirmwareVersionGot(this, packet[2], packet[3]);
					}

					// The frame length selects the format. Five-byte frames always mean
					// ZALBEFEN_1000, while six- and seven-byte frames carry a model code in
					// packet[4].
					switch (packet[0])
					{
					case 5:
						// A version byte below 51 shows a warning dialog, but the model is still
						// set and the chain continues.
						if (packet[3] < 51)
						{
							MainWindow.ShowMessageBox(Languages.Texts.Information, "컨트롤러 펌웨어 버전이 낮아 정상적인 작동을 보장할 수 없습니다.\n먼저 컨트롤러 펌웨어를 0.51이상으로 업데이트 한 후 다시 연결하시기 바랍니다.",
								MessageBoxImage.Exclamation, MessageBoxButton.OK);
						}
						_controllerModel = ControllerModel.ZALBEFEN_1000;
						// _numofAudioSource fixes how many six-byte entries the audio
						// configuration answer is read as holding.
						_numofAudioSource = Constants.NumofAudioSource_ZALBEFEN_1000;
						break;

					case 6:
					case 7:
						// IAP or Normal Mode

						if (packet[4] == 0)
						{
							// Model code 0 shows a warning and leaves the model as Unknown_or_IAP,
							// which stops the chain at the GET_STATUS check below.
							MainWindow.ShowMessageBox(Languages.Texts.Information, "복구모드로 연결되었습니다.\n펌웨어 업데이트 작업만 가능합니다.",
								MessageBoxImage.Exclamation, MessageBoxButton.OK);

							_controllerModel = ControllerModel.Unknown_or_IAP;
						}
						else if (packet[4] == 1)
						{
							_controllerModel = ControllerModel.ZALBEFEN_1000;
							_numofAudioSource = Constants.NumofAudioSource_ZALBEFEN_1000;
							// Known models turn on shouldCheckAlive; the code-0 and unknown paths
							// leave it as it was.
							shouldCheckAlive = true;
						}
						else if (packet[4] == 2)
						{
							_controllerModel = ControllerModel.ZALBEFEN_2000;
							_numofAudioSource = Constants.NumofAudioSource_ZALBEFEN_2000;

							// A seven-byte frame reports matrix switching in bit 0 of packet[5]. A
							// six-byte frame forces it on when packet[2] < 1 or packet[3] < 77,
							// and any other six-byte frame keeps the previous value. For example,
							// version bytes 0 and 90 give packet[2] < 1, so it is enabled.
							if (packet[0] == 7)
							{
								_controllerAdditionalInformation.isMatrixSwitchingEnabled = (packet[5] & 0x01) != 0 ? true : false;
							}
							else if(packet[2] < 1 || packet[3] < 77)
							{
								_controllerAdditionalInformation.isMatrixSwitchingEnabled = true;
							}

							shouldCheckAlive = true;
						}
						else if (packet[4] == 3)
						{
							_controllerModel = ControllerModel.RLC_3000;
							_numofAudioSource = Constants.NumofAudioSource_RLC_3000;
							shouldCheckAlive = true;
						}
						else if (packet[4] == 8)
						{
							_controllerModel = ControllerModel.BLED_SW86;
							_numofAudioSource = Constants.NumofAudioSource_BLED_SW86;
							shouldCheckAlive = true;
						}
						else
						{
							MainWindow.ShowMessageBox(Languages.Texts.Information, "알 수 없는 모델입니다.\n펌웨어 업데이트 작업만 가능합니다.",
								MessageBoxImage.Exclamation, MessageBoxButton.OK);

							_controllerModel = ControllerModel.Unknown_or_IAP;
						}
						break;
						
					// Any frame length other than 5, 6 or 7 is treated like an unknown model code:
					// a warning is shown and the model becomes Unknown_or_IAP.
					default:
						MainWindow.ShowMessageBox(Languages.Texts.Information, "알 수 없는 모델입니다.\n펌웨어 업데이트 작업만 가능합니다.",
							MessageBoxImage.Exclamation, MessageBoxButton.OK);

						_controllerModel = ControllerModel.Unknown_or_IAP;
						break;
					}
						
					// Only a recognised model continues the handshake by asking for status;
					// Unknown_or_IAP ends the chain here.
					if (_controllerModel != ControllerModel.Unknown_or_IAP)
					{
						SendCommand(Command.GET_STATUS);
					}
						
					break;
					
				//Controller : UWC, ZALBEFEN
				case (byte)PacketType.PACKET_ANSWER:
					// In answer frames, packet[3] is the command answered and data starts at
					// packet[4]. Each branch stores its fields, raises its event if a handler is
					// attached, and often sends the next request of the start-up chain.
					if(packet[3] == (byte)CommandCode.GET_STATUS)
					{
						// The three audio-video models share an eleven-byte status layout at
						// packet[4] to packet[14]; each mute flag is true for any nonzero byte.
						if (_controllerModel == ControllerModel.ZALBEFEN_1000 || _controllerModel == ControllerModel.ZALBEFEN_2000 || _controllerModel == ControllerModel.RLC_3000)
						{
							zalbefenStatus.inputSelection = packet[4];
							zalbefenStatus.indexSelectedProjector = packet[5];
							zalbefenStatus.volumeGooseneck = packet[6];
							zalbefenStatus.muteGooseneck = (packet[7] != 0);
							zalbefenStatus.volumeMic1 = packet[8];
							zalbefenStatus.muteMic1 = (packet[9] != 0);
							zalbefenStatus.volumeMic2 = packet[10];
							zalbefenStatus.muteMic2 = (packet[11] != 0);
							zalbefenStatus.volumeHDMILine = packet[12];
							zalbefenStatus.muteHDMILine = (packet[13] != 0);
							zalbefenStatus.indexSelectedAVPlayer = packet[14];

							// STATUS acquired event
							if (StatusChanged != null)
							{
								StatusChanged(this, zalbefenStatus);
							}

							SendCommand(Command.GET_GENERAL_CONFIGURATION);
						}	
						else if (_controllerModel == ControllerModel.BLED_SW86)
						{
							// BLED_SW86 reports only the input selection, so the other
							// zalbefenStatus fields keep their earlier values. Its chain skips
							// general configuration and asks for audio next.
							zalbefenStatus.inputSelection = packet[4];
							// STATUS acquired event
							if (StatusChanged != null)
							{
								StatusChanged(this, zalbefenStatus);
							}

							SendCommand(Command.GET_AUDIO_STATUS);
						}

						// Each status answer clears the RMS version and IWB board flags.
						// isRMSVersionGot is set again when the RMS version answer is handled
						// below.
						isRMSVersionGot = false;

						isIWBBoardAppInfoGot = false;
						isIWBBoardPresent = false;
						isIWBServiceReady = false;
					}
					else if(packet[3] == (byte)CommandCode.GET_GENERAL_CONFIGURATION)
					{
						// In the fixed part, bytes 4 to 10 are seven option bytes and bytes 11 to
						// 16 are the Wake-on-LAN MAC address. Flags and 16-bit values follow,
						// leaving n at 26 after the exit waiting time.
						int n = 4;

						generalConfig.inputSourceWhenStart = packet[n++];
						generalConfig.usbSelectionForHDMI3VGA = packet[n++];
						generalConfig.hdmiEDIDSelection = packet[n++];
						generalConfig.isPCPowerOnEnabledWhenStart = (packet[n++] != 0);
						generalConfig.isProjectorPowerOnEnabledWhenStart = (packet[n++] != 0);
						generalConfig.isPCPowerOffEnabledWhenExit = (packet[n++] != 0);
						generalConfig.isProjectorPowerOffEnabledWhenExit = (packet[n++] != 0);

						generalConfig.macAddressForWOL = new byte[6];
						for (int i = 0; i < 6; i++)
							generalConfig.macAddressForWOL[i] = packet[n++];

						// 16-bit values are built low byte first: bytes 0x90 then 0x1F give
						// 0x1F90, which is 8080.
						generalConfig.portForWOL = packet[n++];
						generalConfig.portForWOL |= (ushort)(packet[n++] << 8);

						generalConfig.isPasswordEnabled = (packet[n++] != 0);
						generalConfig.isAutoScreenOffEnabled = (packet[n++] != 0);

						generalConfig.screenOffWaitingTime = packet[n++];
						generalConfig.screenOffWaitingTime |= (ushort)(packet[n++] << 8);

						generalConfig.isAutoExitEnabled = (packet[n++] != 0);

						generalConfig.exitWaitingTime = packet[n++];
						generalConfig.exitWaitingTime |= (ushort)(packet[n++] << 8);
						
						// Optional trailing fields depend on model and frame length. A field
						// missing from a shorter frame is reset to a default rather than kept from
						// before.
						if (_controllerModel == ControllerModel.ZALBEFEN_1000)
						{
							// For ZALBEFEN_1000 the only optional field is the start-page flag at
							// byte 26, read when packet[0] is at least 28.
							if (packet[0] > (n + 1))
							{
								generalConfig.isStartPageEnabled = (packet[n++] != 0);
							}
							else
							{
								generalConfig.isStartPageEnabled = false;
							}
						}
						else
						{
							// Each threshold is the last byte index read plus two. HDMI sources at
							// bytes 26 to 28 need packet[0] ≥ 30, and the auxiliary flag at byte
							// 29 needs 31. Thresholds grow with n, so a later group is read only
							// when every earlier group was.
							if (packet[0] >= 30)
							{
								generalConfig.sourceForHDMI1 = (HDMIOutputSource)(packet[n++]);
								generalConfig.sourceForHDMI2 = (HDMIOutputSource)(packet[n++]);
								generalConfig.sourceForHDMI3 = (HDMIOutputSource)(packet[n++]);
							}
							else
							{
								generalConfig.sourceForHDMI1 = HDMIOutputSource.FollowedInputSelection;
								generalConfig.sourceForHDMI2 = HDMIOutputSource.FollowedInputSelection;
								generalConfig.sourceForHDMI3 = HDMIOutputSource.FollowedInputSelection;
							}

							if (packet[0] >= 31)
							{
								generalConfig.isAuxTerminalUsedForPCPowerControl = (packet[n++] != 0);
							}
							else
							{
								generalConfig.isAuxTerminalUsedForPCPowerControl = false;
							}

							if (packet[0] >= 33)
							{
								generalConfig.isAmpPowerOnEnabledWhenStart = (packet[n++] != 0);
								generalConfig.isAmpPowerOffEnabledWhenExit = (packet[n++] != 0);
							}
							else
							{
								generalConfig.isAmpPowerOnEnabledWhenStart = false;
								generalConfig.isAmpPowerOffEnabledWhenExit = false;
							}

							if (packet[0] >= 34)
							{
								generalConfig.keepSubBoardPower = (packet[n++] != 0);
							}
							else
							{
								generalConfig.keepSubBoardPower = false;
							}
							
							if (packet[0] >= 36)
							{
								generalConfig.isStartPageEnabled = (packet[n++] != 0);
								generalConfig.isProjector2Enable = (packet[n++] != 0);
							}
							else
							{
								generalConfig.isStartPageEnabled = false;
								generalConfig.isProjector2Enable = false;
							}
						}
						
						// GENERAL CONFIG acquired event
						if (GeneralConfigurationGot != null)
						{
							GeneralConfigurationGot(this, generalConfig);
						}

						// Send request to ask AUDIO STATUS
						SendCommand(Command.GET_AUDIO_STATUS);
					}
					else if(packet[3] == (byte)CommandCode.GET_AUDIO_CONFIGURATION)
					{
						// Each audio source takes six bytes: volume, bass, middle, treble, a
						// packed default-volume byte and a mute flag. The entry count comes from
						// _numofAudioSource, so the layout depends on the model identified
						// earlier.
						int n = 4;

						for (int i = 0; i < _numofAudioSource; i++)
						{
							audioStatus[i].volume = packet[n++];
							audioStatus[i].bass = packet[n++];
							audioStatus[i].middle = packet[n++];
							audioStatus[i].treble = packet[n++];

							// Bit 7 says whether the default volume is used and bits 0 to 6 hold
							// its value, so 0x85 gives usesDefaultVolume true and defaultVolume 5.
							byte b = packet[n++];

							audioStatus[i].usesDefaultVolume = ((b & 0x80) != 0) ? true : false;

							b &= 0x7f;
							audioStatus[i].defaultVolume = b;

							audioStatus[i].mute = (packet[n++] != 0);
						}

						// AUDIO CONFIG acquired event
						if (AudioStatusChanged != null)
						{
							AudioStatusChanged(this, audioStatus);
						}

						// Send request to ask CONTROLLER MAC ADDRESS
						SendCommand(Command.GET_MAC_ADDRESS);
					}
					else if(packet[3] == (byte)CommandCode.GET_MAC_ADDRESS)
					{
						// The six MAC bytes are written into the existing macAddress array in wire
						// order.
						macAddress[0] = packet[4];
						macAddress[1] = packet[5];
						macAddress[2] = packet[6];
						macAddress[3] = packet[7];
						macAddress[4] = packet[8];
						macAddress[5] = packet[9];

						// CONTROLLER MAC ADDRESS acquired event
						if (MACAddressGot != null)
						{
							MACAddressGot(this, macAddress);
						}

						// Send request to ask IP CONFIG
						SendCommand(Command.GET_IP_CONFIGURATION);
					}
					else if(packet[3] == (byte)CommandCode.GET_IP_CONFIGURATION)
					{
						// Layout: DHCP flag at byte 4, address at 5 to 8, mask at 9 to 12, gateway
						// at 13 to 16, and port at 17 to 18 low byte first. Each array is created
						// on first use and overwritten in place afterwards.
						ipConfig.isDHCPEnabled = (packet[4] != 0);

						if (ipConfig.ipAddress == null)
							ipConfig.ipAddress = new byte[4];
						ipConfig.ipAddress[0] = packet[5];
						ipConfig.ipAddress[1] = packet[6];
						ipConfig.ipAddress[2] = packet[7];
						ipConfig.ipAddress[3] = packet[8];

						if (ipConfig.subnetMask == null)
							ipConfig.subnetMask = new byte[4];
						ipConfig.subnetMask[0] = packet[9];
						ipConfig.subnetMask[1] = packet[10];
						ipConfig.subnetMask[2] = packet[11];
						ipConfig.subnetMask[3] = packet[12];

						if (ipConfig.gateway == null)
							ipConfig.gateway = new byte[4];
						ipConfig.gateway[0] = packet[13];
						ipConfig.gateway[1] = packet[14];
						ipConfig.gateway[2] = packet[15];
						ipConfig.gateway[3] = packet[16];

						ipConfig.connectionPort = packet[17];
						ipConfig.connectionPort |= (ushort)(packet[18] << 8);

						// IP CONNECTION CONFIG acquired event
						if (IPConfigurationGot != null)
						{
							IPConfigurationGot(this, ipConfig);
						}

						// The audio-video models ask for projector entries 0 to 6 and then the
						// screen/elevator settings. BLED_SW86 goes straight to the IWB
						// service-ready inquiry.
						if (_controllerModel == ControllerModel.ZALBEFEN_1000 || _controllerModel == ControllerModel.ZALBEFEN_2000 || _controllerModel == ControllerModel.RLC_3000)
						{
							// Send request to ask PROJECTOR CONFIG
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 0);
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 1);
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 2);
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 3);
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 4);
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 5);
							SendCommand(Command.GET_PROJECTOR_CONFIGURATION, 6);

							// Send request to ask SCREEN ELEVATOR CONFIG
							SendCommand(Command.GET_SCREEN_ELEVATOR_CONFIGURATION);
						}
						else if(_controllerModel == ControllerModel.BLED_SW86)
						{
							SendIWBInquiry(IWB_InquiryMessage.SERVICE_READY, null);
						}	
					}
					else if(packet[3] == (byte)CommandCode.GET_PROJECTOR_CONFIGURATION)
					{
						int n;

						// Entry 0 carries the projector's serial and IR settings, while entries 1
						// to 6 each carry one IR function.
						if(packet[4] == 0)
						{
							n = 5;

							projectorConfig.controlType = (packet[n++] == 0) ? ProjectorControlType.RS232 : ProjectorControlType.IR;
							// The name is a fixed 24-byte field at bytes 6 to 29. It is converted
							// from ASCII to the system default code page, and NUL characters are
							// dropped wherever they appear.
							byte[] bytes = Encoding.Convert(Encoding.ASCII, Encoding.Default, packet, n, 24);
							string s = Encoding.Default.GetString(bytes);
							projectorConfig.modelName = "";
							foreach (char c in s)
							{
								if (c != (char)0) projectorConfig.modelName += c;
							}	
							n += 24;
							// The baud rate is four bytes at 30 to 33 read by BitConverter, so it
							// follows the machine's byte order.
							projectorConfig.baudrate = BitConverter.ToInt32(packet, n);
							n += 4;
							// Each enum byte is kept only when it is below its Unknown member.
							// Otherwise it falls back to eight data bits, no parity, one stop bit
							// or NotApplied.
							projectorConfig.dataBits = (packet[n] < (int)ProjectorDataBits.Unknown) ? (ProjectorDataBits)(packet[n]) : ProjectorDataBits.Eight;
							n++;
							projectorConfig.parityBit = (packet[n] < (int)ProjectorParityBit.Unknown) ? (ProjectorParityBit)(packet[n]) : ProjectorParityBit.None;
							n++;
							projectorConfig.stopBits = (packet[n] < (int)ProjectorStopBits.Unknown) ? (ProjectorStopBits)(packet[n]) : ProjectorStopBits.One;
							n++;
							projectorConfig.sourceSelectForPC = (packet[n] < (int)ProjectorSourceSelectForInputMode.Unknown) ? (ProjectorSourceSelectForInputMode)(packet[n]) : ProjectorSourceSelectForInputMode.NotApplied;
							n++;
							projectorConfig.sourceSelectForLaptop = (packet[n] < (int)ProjectorSourceSelectForInputMode.Unknown) ? (ProjectorSourceSelectForInputMode)(packet[n]) : ProjectorSourceSelectForInputMode.NotApplied;
							n++;
							projectorConfig.sourceSelectForHDMI3 = (packet[n] < (int)ProjectorSourceSelectForInputMode.Unknown) ? (ProjectorSourceSelectForInputMode)(packet[n]) : ProjectorSourceSelectForInputMode.NotApplied;
							n++;
							projectorConfig.sourceSelectForVGA1 = (packet[n] < (int)ProjectorSourceSelectForInputMode.Unknown) ? (ProjectorSourceSelectForInputMode)(packet[n]) : ProjectorSourceSelectForInputMode.NotApplied;
							n++;
							projectorConfig.sourceSelectForVGA2 = (packet[n] < (int)ProjectorSourceSelectForInputMode.Unknown) ? (ProjectorSourceSelectForInputMode)(packet[n]) : ProjectorSourceSelectForInputMode.NotApplied;
							n++;

							// After the five source bytes n is 42. The IR power-off confirmation
							// byte is read only when 42 < packet[0] − 1, that is when packet[0] ≥
							// 44; otherwise it is reset to false.
							if (n < packet[0] - 1)
							{
								projectorConfig.repeatForConfirmWhenIRPowerOff = (packet[n] != 0);
							}
							else
							{
								projectorConfig.repeatForConfirmWhenIRPowerOff = false;
							}

							// PROJECTOR CONFIG acquired event
							if (ProjectorConfigurationGot != null)
							{
								ProjectorConfigurationGot(this, projectorConfig);
							}
						}
						else if (packet[4] >= 1 && packet[4] <= 6)
						{
							// Entry k is stored in projectorProtocol[k − 1] and reported as
							// ProjectorCommand value k − 1.
							int index = packet[4] - 1;

							// packet[5] gives the length of the code copied from byte 6. The
							// repeat and interval values sit at the fixed bytes 30 and 31 whatever
							// that length is.
							projectorProtocol[index].codes = new byte[packet[5]];
							Buffer.BlockCopy(packet, 6, projectorProtocol[index].codes, 0, packet[5]);
							// The wire values are offsets: a repeat byte of 2 means 3 sends, and
							// an interval byte of 3 means 0.5 + 1.5 = 2.0.
							projectorProtocol[index].sendRepeat = (byte)(packet[30] + 1);
							projectorProtocol[index].sendInterval = (float)(0.5 + (packet[31] * 0.5));

							// IR FUNCTION CONFIG acquired event
							if (ProjectorProtocolGot != null)
							{
								ProjectorProtocolGot(this, (ProjectorCommand)(packet[4] - 1), projectorProtocol[index]);
							}
						}

					}
					else if (packet[3] == (byte)CommandCode.GET_SCREEN_ELEVATOR_CONFIGURATION)
					{
						int n;

						n = 4;
						// Byte 4 packs four enable bits for screen and elevator, with the
						// projector on and off. Bytes 5 to 12 are eight one-byte delays and travel
						// times in the order read.
						screenElevatorConfig.isScreenControlEnabledWhenProjectorOn = ((packet[n] & 0x01) != 0) ? true : false;
						screenElevatorConfig.isElevatorControlEnabledWhenProjectorOn = ((packet[n] & 0x02) != 0) ? true : false;
						screenElevatorConfig.isScreenControlEnabledWhenProjectorOff = ((packet[n] & 0x04) != 0) ? true : false;
						screenElevatorConfig.isElevatorControlEnabledWhenProjectorOff = ((packet[n] & 0x08) != 0) ? true : false;
						n++;
						screenElevatorConfig.screenStartDelayWhenProjectorOn = packet[n++];
						screenElevatorConfig.screenDownTimeWhenProjectorOn = packet[n++];
						screenElevatorConfig.elevatorStartDelayWhenProjectorOn = packet[n++];
						screenElevatorConfig.elevatorDownTimeWhenProjectorOn = packet[n++];
						screenElevatorConfig.screenStartDelayWhenProjectorOff = packet[n++];
						screenElevatorConfig.screenUpTimeWhenProjectorOff = packet[n++];
						screenElevatorConfig.elevatorStartDelayWhenProjectorOff = packet[n++];
						screenElevatorConfig.elevatorUpTimeWhenProjectorOff = packet[n++];

						// SCREEN CONFIG acquired event
						if (ScreenElevatorConfigurationGot != null)
						{
							ScreenElevatorConfigurationGot(this, screenElevatorConfig);
						}

						// Send request to ask PROJECTOR STATUS
						SendCommand(Command.GET_IR_DATA, (byte)0);
						SendCommand(Command.GET_IR_DATA, (byte)1);
						SendCommand(Command.GET_IR_DATA, (byte)2);
						SendCommand(Command.GET_IR_DATA, (byte)3);
						SendCommand(Command.GET_IR_DATA, (byte)4);
						SendCommand(Command.GET_IR_DATA, (byte)5);

						// The audio-video models reach the IWB service-ready inquiry here, after
						// IR data requests 0 to 5; BLED_SW86 reaches it from the IP configuration
						// answer instead.
						SendIWBInquiry(IWB_InquiryMessage.SERVICE_READY, null);
					}
					else if (packet[3] == (byte)CommandCode.GET_IR_DATA)
					{
						// IR data comes as a first frame plus continuation frames, assembled in
						// receivingIRData. Nothing is stored or reported unless IRDataGot has a
						// handler.
						if (IRDataGot != null)
						{
							if (packet[4] == 0)
							{
								// The first frame holds the command at byte 5 and the total length
								// at bytes 6 to 7, low byte first, capped at
								// Constants.MaxRawIRData. A fresh buffer replaces any earlier
								// partial transfer, and up to 231 bytes are copied from byte 8.
								receivingIRData.projectorCommand = (ProjectorCommand)packet[5];
								receivingIRData.numof = packet[6];
								receivingIRData.numof |= (packet[7] << 8);

								if (receivingIRData.numof > Constants.MaxRawIRData)
								{
									receivingIRData.numof = Constants.MaxRawIRData;
								}

								receivingIRData.buffer = new byte[Constants.MaxRawIRData];
								int m = 231;

								if (m > receivingIRData.numof)
								{
									m = receivingIRData.numof;
								}
							
								Buffer.BlockCopy(packet, 8, receivingIRData.buffer, 0, m);

								// If everything fit in the first frame, the transfer completes at
								// once; a total length of zero stores and reports null.
								if (m == receivingIRData.numof)
								{
									byte[] bb = null;
									if(receivingIRData.numof > 0)
									{
										bb = new byte[receivingIRData.numof];
										Buffer.BlockCopy(receivingIRData.buffer, 0, bb, 0, receivingIRData.numof);
									}
									irData[(int)receivingIRData.projectorCommand] = bb;
									IRDataGot(this, receivingIRData.projectorCommand, bb);
								}
							}
							else if (packet[4] == 1)
							{
								// In a continuation frame, packet[5] is the write offset and
								// packet[6] the byte count, capped at 232 and at the buffer end.
								// For a 300-byte code, the first frame copies 231 bytes, then a
								// continuation with offset 231 and count 69 reaches 300 and
								// completes the transfer.
								int offset = packet[5];
								int m = packet[6];
								int maxBlockSize = 232;

								if (m > maxBlockSize)
								{
									m = maxBlockSize;
								}

								if (offset < Constants.MaxRawIRData)
								{
									if (offset + m > Constants.MaxRawIRData)
									{
										m = Constants.MaxRawIRData - offset;
									}

									Buffer.BlockCopy(packet, 7, receivingIRData.buffer, offset, m);

									// Completion is detected when the block just written reaches
									// numof. The first numof bytes are then copied out, stored in
									// irData under the command and passed to the event.
									if (offset + m >= receivingIRData.numof)
									{
										byte[] bb = null;
										if (receivingIRData.numof > 0)
										{
											bb = new byte[receivingIRData.numof];
											Buffer.BlockCopy(receivingIRData.buffer, 0, bb, 0, receivingIRData.numof);
										}
										irData[(int)receivingIRData.projectorCommand] = bb;
										IRDataGot(this, receivingIRData.projectorCommand, bb);
									}
								}
							}
						}

					}									
					else if (packet[3] == (int)CommandCode.GET_RMS_VERSION)
					{
						// RMS VERSION acquired event
						if (RMSVersionGot != null)
						{
							// Six version bytes are passed through unchanged. If any of the first
							// four is nonzero, the streaming configuration inquiry follows, along
							// with a platform settings inquiry carrying the single byte 0xff.
							RMSVersionGot(this, packet[4], packet[5], packet[6], packet[7], packet[8], packet[9]);
						}

						if (packet[4] != 0 || packet[5] != 0 || packet[6] != 0 || packet[7] != 0)
						{
							SendIWBInquiry(IWB_InquiryMessage.STREAMING_CONFIGURATION, null);

							// 이전(RMS Micom V0.5.6) 버전의 System Information RMS Board의 일반적인 상태를 얻어옴
							byte[] info = new byte[1];
							info[0] = 0xff;
							SendIWBInquiry(IWB_InquiryMessage.STREAMING_PLATFORM_SETTINGS, info);
						}

						isRMSVersionGot = true;
					}
					else if (packet[3] == (int)CommandCode.GET_RMS_IP_CONFIGURATION)
					{
						// The layout matches the controller IP answer up to byte 16, without a
						// port. The DNS fields at 17 to 25 are read only when packet[0] > 18 and
						// the MAC at 26 to 31 only when packet[0] > 27; otherwise they are zeroed.
						ipConfigRMS.isDHCPEnabled = (packet[4] != 0);

						if (ipConfigRMS.ipAddress == null)
							ipConfigRMS.ipAddress = new byte[4];
						ipConfigRMS.ipAddress[0] = packet[5];
						ipConfigRMS.ipAddress[1] = packet[6];
						ipConfigRMS.ipAddress[2] = packet[7];
						ipConfigRMS.ipAddress[3] = packet[8];

						if (ipConfigRMS.subnetMask == null)
							ipConfigRMS.subnetMask = new byte[4];
						ipConfigRMS.subnetMask[0] = packet[9];
						ipConfigRMS.subnetMask[1] = packet[10];
						ipConfigRMS.subnetMask[2] = packet[11];
						ipConfigRMS.subnetMask[3] = packet[12];

						if (ipConfigRMS.gateway == null)
							ipConfigRMS.gateway = new byte[4];
						ipConfigRMS.gateway[0] = packet[13];
						ipConfigRMS.gateway[1] = packet[14];
						ipConfigRMS.gateway[2] = packet[15];
						ipConfigRMS.gateway[3] = packet[16];

						if (ipConfigRMS.preferredDNS == null)
							ipConfigRMS.preferredDNS = new byte[4];
						if(ipConfigRMS.alternateDNS == null)
							ipConfigRMS.alternateDNS = new byte[4];

						if (packet[0] > 18)
						{
							ipConfigRMS.isDNSAuto = (packet[17] != 0);

							ipConfigRMS.preferredDNS[0] = packet[18];
							ipConfigRMS.preferredDNS[1] = packet[19];
							ipConfigRMS.preferredDNS[2] = packet[20];
							ipConfigRMS.preferredDNS[3] = packet[21];

							ipConfigRMS.alternateDNS[0] = packet[22];
							ipConfigRMS.alternateDNS[1] = packet[23];
							ipConfigRMS.alternateDNS[2] = packet[24];
							ipConfigRMS.alternateDNS[3] = packet[25];
						}
						else
						{
							Array.Clear(ipConfigRMS.preferredDNS, 0, 4);
							Array.Clear(ipConfigRMS.alternateDNS, 0, 4);
						}

						if (ipConfigRMS.macAddress == null)
							ipConfigRMS.macAddress = new byte[6];
						if (packet[0] > 27)
						{
							Array.Copy(packet, 26, ipConfigRMS.macAddress, 0, 6);
						}
						else
						{
							Array.Clear(ipConfigRMS.macAddress, 0, 6);
						}

						// RMS IP CONFIG acquired event
						if (RMSIPConfigurationGot != null)
						{
							RMSIPConfigurationGot(this, ipConfigRMS);
						}
					}
					else if(packet[3] == (byte)CommandCode.CHECK_RMS_USB_MEMORY)
                    {
						// Each device flag set in packet[4] has a result byte (firmware at 5,
						// micom at 8, app at 11) followed by its version. A result of 0 reads the
						// version bytes and sets isValid.
						bool isValid = false;

						RMSUSBUpdateFileInfo info = new RMSUSBUpdateFileInfo();

						info.deviceFlags = (UpdateDeviceFlags)packet[4];

						if (info.deviceFlags.HasFlag(UpdateDeviceFlags.Firmware))
						{
							info.firmwareVersionCheckResult = packet[5];

							if (info.firmwareVersionCheckResult == 0)
							{
								info.firmwareVersionMajor = packet[6];
								info.firmwareVersionMinor = packet[7];
								isValid = true;
							}
						}

						if (info.deviceFlags.HasFlag(UpdateDeviceFlags.RMSMicom))
						{
							info.rmsMicomVersionCheckResult = packet[8];

							if (info.rmsMicomVersionCheckResult == 0)
							{
								info.rmsMicomVersionMajor = packet[9];
								info.rmsMicomVersionMinor = packet[10];
								isValid = true;
							}
						}

						if (info.deviceFlags.HasFlag(UpdateDeviceFlags.RMSApp))
						{
							info.rmsAppVersionCheckResult = packet[11];

							if (info.rmsAppVersionCheckResult == 0)
							{
								info.rmsAppVersionMajor = packet[12];
								info.rmsAppVersionMinor = packet[13];
								info.rmsAppVersionMicro = packet[14];
								info.rmsAppVersionNano = packet[15];
								isValid = true;
							}
						}

						// When no flagged device returned 0, the check is resent without raising
						// the event; the argument is 0 only when the flags are exactly RMSApp.
						// countRMSUSBCheck is not reset here, so from 0 the first three failures
						// resend and the fourth raises the event with the failing info.
						if (isValid == false)
						{
							if(++countRMSUSBCheck < 4)
							{
								SendCommand(Command.CHECK_RMS_USB_MEMORY, (byte)((info.deviceFlags == UpdateDeviceFlags.RMSApp) ? 0 : 1));
								return;
							}
						}

						// RMS USB UPDATE FILE INFO acquired event
						if (RMSUSBMemoryStatusGot != null)
						{
							RMSUSBMemoryStatusGot(this, info);
						}
					}
					else if (packet[3] == (byte)CommandCode.AUTO_BOOT_RMS)
					{
						// Auto Boot Acquired event
						if (AutoBootAcquired != null)
						{
							AutoBootAcquired(this, packet[4] != 0);
						}
					}
					else if (packet[3] == (int)CommandCode.GET_STREAMING_OSD_LAYOUT)
					{
						int n = 4;

						// Fifteen one-byte fields: the overall enable flag, then for logo and for
						// title an enable flag, four margins and two positions.
						streamingOSDConfig.isOSDEnabled = (packet[n++] != 0);

						streamingOSDConfig.logo.isEnabled = (packet[n++] != 0);
						streamingOSDConfig.logo.leftMargin = packet[n++];
						streamingOSDConfig.logo.topMargin = packet[n++];
						streamingOSDConfig.logo.rightMargin = packet[n++];
						streamingOSDConfig.logo.bottomMargin = packet[n++];
						streamingOSDConfig.logo.horzPosition = packet[n++];
						streamingOSDConfig.logo.vertPosition = packet[n++];

						streamingOSDConfig.title.isEnabled = (packet[n++] != 0);
						streamingOSDConfig.title.leftMargin = packet[n++];
						streamingOSDConfig.title.topMargin = packet[n++];
						streamingOSDConfig.title.rightMargin = packet[n++];
						streamingOSDConfig.title.bottomMargin = packet[n++];
						streamingOSDConfig.title.horzPosition = packet[n++];
						streamingOSDConfig.title.vertPosition = packet[n++];

						// Streaming OSD Layout acquired event
						if (StreamingOSDConfigurationGot != null)
						{
							StreamingOSDConfigurationGot(this, streamingOSDConfig);
						}

						// ZALBEFEN_2000 and BLED_SW86 continue with the recording configuration
						// inquiry; the other models ask for the RMS IP configuration.
						if (_controllerModel == ControllerModel.ZALBEFEN_2000 || _controllerModel == ControllerModel.BLED_SW86)
						{
							SendIWBInquiry(IWB_InquiryMessage.RECORDING_CONFIGURATION, null);
						}
						else 
						{
							SendCommand(Command.GET_RMS_IP_CONFIGURATION);
						}
					}
					else if (packet[3] == (int)CommandCode.GET_STREAMING_FTP_CONFIG)
					{
						if (fileTransferConfig.ipAddress == null)
							fileTransferConfig.ipAddress = new byte[4];
						fileTransferConfig.ipAddress[0] = packet[4];
						fileTransferConfig.ipAddress[1] = packet[5];
						fileTransferConfig.ipAddress[2] = packet[6];
						fileTransferConfig.ipAddress[3] = packet[7];

						// The port is low byte first. packet[10] is the byte length of the path at
						// byte 11, which is decoded with the system code page and stripped of CR
						// and LF.
						fileTransferConfig.port = packet[8];
						fileTransferConfig.port |= (ushort)(packet[9] << 8);

						fileTransferConfig.path = Encoding.Default.GetString(packet, 11, packet[10]);
						fileTransferConfig.path = System.Text.RegularExpressions.Regex.Replace(fileTransferConfig.path, @"[\n\r]", "");

						// Streaming file transfer config acquired event
						if (FileTransferConfigurationGot != null)
						{
							FileTransferConfigurationGot(this, fileTransferConfig);
						}

						GetCurrentLivecastUserAccount();

						SendCommand(Command.GET_RMS_IP_CONFIGURATION);
					}
					else if (packet[3] == (int)CommandCode.GET_STREAMING_CAMERA_CONFIG)
					{
						// packet[4] is not read. The baud rate is sent in hundreds, so bytes 0x60
						// and 0x00 give 96 × 100 = 9600.
						cameraConfig.indexProtocol = packet[5];
						
						cameraConfig.baudrate = packet[6];
						cameraConfig.baudrate |= (packet[7] << 8);
						cameraConfig.baudrate *= 100;

						cameraConfig.indexPort = packet[8];

						if (CameraConfigurationGot != null)
						{
							CameraConfigurationGot(this, cameraConfig);
						}
					}
					else if (packet[3] == (int)CommandCode.GET_STREAMING_DISPLAY_CONFIG)
					{
						int n = packet[4];
						// Values not defined in the enum fall back to Small here and to TopLeft
						// for the position.
						streamingDisplayConfig.pipSize = Enum.IsDefined(typeof(PIPSize), n) ? (PIPSize)n : PIPSize.Small;

						n = packet[5];
						streamingDisplayConfig.pipPosition = Enum.IsDefined(typeof(PIPPosition), n) ? (PIPPosition)n : PIPPosition.TopLeft;
						
						// Streaming Display acquired event
						if (StreamingDisplayConfigurationGot != null)
						{
							StreamingDisplayConfigurationGot(this, streamingDisplayConfig);
						}
					}
					else if (packet[3] == (int)CommandCode.GET_RECORDING_FILES_INFORMATION)
                    {
						// The header holds the error code at byte 4, the file count at byte 5 (so
						// at most 255) and the remaining capacity as eight bytes at 6. The list
						// and index are reset before the per-file requests start.
						recordingDiskInfo.errorCode = packet[4];
						recordingDiskInfo.numofFiles = packet[5];
						recordingDiskInfo.usbRemainedCapacity = BitConverter.ToInt64(packet, 6);

						recordingDiskInfo.indexRetrievingFile = 0;

						if (recordingDiskInfo.files == null)
						{
							recordingDiskInfo.files = new List<RecordingFileInfo>();
						}
						else
						{
							recordingDiskInfo.files.Clear();
						}

						// With no files, the event is raised at once with the empty list.
						if (recordingDiskInfo.numofFiles > 0)
						{
							SendCommand(Command.GET_RECORDING_FILE_INFORMATION, (byte)0);
						}
						else
						{
							// RECORDING FILE INFORMATION acquired event
							if (RecordingDiskInformationGot != null)
							{
								RecordingDiskInformationGot(this, recordingDiskInfo);
							}
						}
					}
					else if (packet[3] == (int)CommandCode.GET_RECORDING_FILE_INFORMATION)
                    {
						// Each per-file answer adds one entry, even when it reports a failure. The
						// next index is requested until numofFiles entries exist, and the event is
						// raised once. With three files, requests 0, 1 and 2 are sent and the
						// event follows the third answer.
						RecordingFileInfo file = new RecordingFileInfo();

						if (packet[4] == 0)
						{
							// On success, the size is eight bytes at 5, the name length is at 13
							// and the name starts at 14.
							int n = 5;

							file.Size = BitConverter.ToInt64(packet, n);
							n += 8;

							file.Name = Encoding.Default.GetString(packet, n + 1, packet[n]);
						}
						else
						{
							file.Name = "No File";
							file.Size = 0;
						}

						recordingDiskInfo.files.Add(file);

						if (++recordingDiskInfo.indexRetrievingFile < recordingDiskInfo.numofFiles)
						{
							SendCommand(Command.GET_RECORDING_FILE_INFORMATION, (byte)recordingDiskInfo.indexRetrievingFile);
						}
						else
						{
							// RECORDING FILE INFORMATION acquired event
							if (RecordingDiskInformationGot != null)
							{
								RecordingDiskInformationGot(this, recordingDiskInfo);
							}
						}
					}
					else if (packet[3] == (int)CommandCode.GET_RECORDING_FILE_START_INFORMATION)
					{
						// RECORDING FILE START INFORMATION acquired event
						if (MovingRecordingFileStatusGot != null)
						{
							MovingRecordingFileStatusGot(this, packet[4] != 0, BitConverter.ToInt64(packet, 5));
						}
					}
					else if (packet[3] == (int)CommandCode.MOVING_RECORDING_FILE_RESULT)
					{
						// MOVING RECORDING FILE RESULT acquired event
						if (MovingRecordingFileResultGot != null)
						{
							MovingRecordingFileResultGot(this, packet[4], packet[5]);
						}
					}
					else if (packet[3] == (int)CommandCode.GET_POWER_STATE)
					{
						// POWER STATE acquired event (1: power on button, 2: power off button, 3: shutdown request)
						if (PowerStateChanged != null)
						{
							// Only value 1 is reported as true; 2, 3 and any other value report
							// false.
							PowerStateChanged(this, packet[4] == 1);
						}
					}
					else if (packet[3] == (int)CommandCode.GET_STREAMING_PIP_CONFIG)
					{
						// After the RGB colour at bytes 4 to 6 and the thickness at byte 7, the
						// frame holds, for each position, main-view x, y, width and height. Next
						// comes a width and height for each size, then a margin x and y for each
						// size and position. Every value is two bytes low byte first, so 0x80 0x07
						// is 1920.
						PIPConfiguration pipConfig = new PIPConfiguration();
						pipConfig.mainView = new PIPMainView[(int)PIPPosition.Max];
						pipConfig.sizes = new PIPWidthHeight[(int)PIPSize.Max - 1];
						pipConfig.margins = new PIPMargin[(int)PIPSize.Max - 1][];
						pipConfig.margins[0] = new PIPMargin[(int)PIPPosition.Max];
						pipConfig.margins[1] = new PIPMargin[(int)PIPPosition.Max];
						pipConfig.margins[2] = new PIPMargin[(int)PIPPosition.Max];

						int n = 4;
						pipConfig.borderColor = Color.FromRgb(packet[n], packet[n + 1], packet[n + 2]);
						n += 3;

						pipConfig.borderThickness = packet[n++];

						for (int i = 0; i < (int)PIPPosition.Max; i++)
                        {
							pipConfig.mainView[i].x = packet[n++];
							pipConfig.mainView[i].x |= (ushort)(packet[n++] << 8);

							pipConfig.mainView[i].y = packet[n++];
							pipConfig.mainView[i].y |= (ushort)(packet[n++] << 8);

							pipConfig.mainView[i].width = packet[n++];
							pipConfig.mainView[i].width |= (ushort)(packet[n++] << 8);

							pipConfig.mainView[i].height = packet[n++];
							pipConfig.mainView[i].height |= (ushort)(packet[n++] << 8);
						}

						for (int i = 0; i < (int)PIPSize.Max - 1; i++)
						{
							pipConfig.sizes[i].width = packet[n++];
							pipConfig.sizes[i].width |= (ushort)(packet[n++] << 8);

							pipConfig.sizes[i].height = packet[n++];
							pipConfig.sizes[i].height |= (ushort)(packet[n++] << 8);
						}

						for (int i = 0; i < (int)PIPSize.Max - 1; i++)
                        {
							for (int j = 0; j < (int)PIPPosition.Max; j++)
							{
								pipConfig.margins[i][j].x = packet[n++];
								pipConfig.margins[i][j].x |= (ushort)(packet[n++] << 8);

								pipConfig.margins[i][j].y = packet[n++];
								pipConfig.margins[i][j].y |= (ushort)(packet[n++] << 8);
							}
                        }

						// PIP CONFIGURATION acquired event
						if (PIPConfigurationGot != null)
						{
							PIPConfigurationGot(this, pipConfig);
						}
					}
					else if (packet[3] == (int)CommandCode.COPY_USB_UPDATE_FILES)
					{
						// USB IMAGE COPY check event
						if (RMSBoardNotificationGot != null)
						{
							// Results are wrapped in a byte array so one RMSBoardNotificationGot
							// event covers the copy and delete results; the delete result carries
							// two bytes.
							byte[] ba = { packet[4] };
							RMSBoardNotificationGot(this, RMSBoardNotification.USB_IMAGE_COPY_RESULT, ba);
						}
					}
					else if (packet[3] == (int)CommandCode.COPY_FTP_SERVER_UPDATE_FILES)
                    {
						// Copy update file from FTP server event
						if (RMSBoardNotificationGot != null)
						{
							byte[] ba = { packet[4] };
							RMSBoardNotificationGot(this, RMSBoardNotification.FTP_SERVER_IMAGE_COPY_RESULT, ba);
						}
					}
					else if (packet[3] == (int)CommandCode.DELETE_RECORDING_FILES)
					{
						// Clear all recording files event
						if (RMSBoardNotificationGot != null)
						{
							byte[] ba = { packet[4], packet[5] };
							RMSBoardNotificationGot(this, RMSBoardNotification.DELETE_ALL_RECORDING_FILES_RESULT, ba);
						}
					}
					else if (packet[3] == (int)CommandCode.CURRENT_WEIGHT_TO_IR_INPUT_VALUE)
                    {
						// IR Calibration Notification event
						if (IRCalibrationNotificationGot != null)
						{
							byte result = packet[4];
							// The retry count is read only when the result is Done; any other
							// result reports zero.
							byte retry = (result == (byte)IRCalibrationResult.Done) ? packet[5] : (byte)0;

							IRCalibrationNotificationGot(this, result, retry);
						}
					}
					else if (packet[3] == (int)IWB_InquiryMessage.GET_REQUEST_RESPONSE)
					{
						// IWB messages are passed on as the whole frame, and each of these
						// handlers reads its own fields from it.
						OnIWBRequestResponseReceived(packet);
					}
					else if (packet[3] == (int)IWB_InquiryMessage.GET_NOTIFICATION)
					{
						OnIWBInquiryResponseReceived(packet);	
					}
					else if (packet[3] == (int)IWB_InquiryMessage.IWB_NOTIFICATION)
					{
						OnIWBNotificationReceived(packet);
					}		
					break;
				}
				break;
			}
		}
	}
}
