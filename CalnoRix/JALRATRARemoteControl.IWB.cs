/*
 * Decodes replies and notifications from the interactive-board service, where byte 0 holds the
 * frame length, byte 5 the message type, byte 6 a reply's response code, and the payload starts at
 * byte 7. Bytes come in through Packet.Read, and each verified frame goes to the request, inquiry
 * or notification handler, which parses fixed offsets into shared state such as iwbWiFiInfo,
 * iwbConfig, streamingConfig and recordingConfig and then raises the matching event. Many handlers
 * send the next inquiry themselves, so start-up runs as a chain: SERVICE_READY, then
 * IWB_INFORMATION, then INSTALLED_APP_INFO when needed, then DISPLAY_CONFIGURATION, then
 * WIFI_AP_LIST, then one WIFI_AP inquiry per access point. Flags such as isIWBServiceReady,
 * isIWBBoardPresent and isIWBBoardAppInfoGot decide which links of that chain run, and a
 * successful app update clears them to start the chain again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO.Ports;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using CalnoRix.Languages;
using ZendaNo.IWBAdmin;

namespace CalnoRix
{
	public partial class JALRATRARemoteControl : IDisposable, IProtocolProcessor
	{
		#region 내부 타입들
		/// <summary>
		/// The members have explicit numeric values, so any code that sends or compares them
		/// depends on these exact numbers staying the same.
		/// </summary>
		public enum AppsTestCommand
		{
			RewriteEDID				= 19,
			InitializeSetup			= 21,
			SetMACAddress			= 23,
			SetIPConfiguration		= 24,
			SetRMSIPConfiguration   = 25
		}

		public delegate void AudioStatusChangedEventHandler(JALRATRARemoteControl sender, AudioStatus[] status);
		public delegate void CameraConfigurationGotEventHandler(JALRATRARemoteControl sender, CameraConfiguration cameraConfig);
		#endregion

		#region Packet 내부 클래스
		/// <summary>
		/// Builds one frame a byte at a time. The first byte is the total frame length and the last
		/// byte is a checksum over all the bytes before it.
		/// </summary>
		class Packet
		{
			/// <summary>
			/// A length byte can be at most 255, so 256 bytes always hold a whole frame.
			/// </summary>
			public byte[] buffer = new byte[256];
			/// <summary>
			/// Write position inside buffer. It is 0 while waiting for the length byte of the next
			/// frame.
			/// </summary>
			public byte wp;
			public Int32 ticksLastReceived;

			public Packet()
			{
			}

			/// <summary>
			/// Returns true only on the byte that completes a frame whose checksum matches. Every
			/// other byte returns false, including the last byte of a frame that fails the check.
			/// </summary>
			public Boolean Read(Byte b)
			{
				// A byte of 0, 1 or 2 cannot start a frame, so it is dropped while wp is 0. Later
				// bytes are always kept, whatever their value.
				if (wp > 0 || b > 2) {
					buffer[wp] = b;

					// buffer[0] has already been written by the time this compares, so the frame
					// ends once wp reaches the stored length. Resetting wp to 0 lets the next byte
					// start a new frame while the finished one stays in buffer until it is
					// overwritten.
					if (++wp == buffer[0]) {
						wp = 0;
						return VerifyCheckSum();
					}
				}
				return false;
			}

			public void Clear()
			{
				// Zeroing the length byte as well means a leftover frame in buffer is no longer
				// seen as a valid length.
				this.wp = 0;
				this.buffer[0] = 0;
			}

			/// <summary>
			/// The checksum is the two's complement of the byte sum. For example, for the frame {4,
			/// 0x10, 0x20, X}, the sum is 4+16+32 = 52, so X must be 256-52 = 204. Byte addition
			/// wraps modulo 256.
			/// </summary>
			public Boolean VerifyCheckSum()
			{
				Byte checkSum = 0;
				Byte destinationIndex = (byte)(buffer[0] - 1);

				for (byte index = 0; index < destinationIndex; index++) {
					checkSum += buffer[index];
				}

				// When the sum wraps to 0, 256-0 becomes 0 after the cast to Byte, so the expected
				// checksum is 0.
				checkSum = (Byte)(256 - checkSum);

				return (checkSum == buffer[destinationIndex]) ? true : false;
			}
		}
		#endregion

		#region OnIWBRequestResponseReceived
		/// <summary>
		/// Handles replies to commands sent to the board. Only Wi-Fi scan and connect replies are
		/// acted on, and every other request type is ignored.
		/// </summary>
		void OnIWBRequestResponseReceived(byte[] packet)
		{
			var responseCode = (IWB_ResponseCode)packet[6];
			var requestMessage = (IWB_RequestMessage)packet[5];

			switch(requestMessage) {
			case IWB_RequestMessage.SCAN_WIFI_AP:
				// A successful scan reply does nothing here, because the results arrive later in
				// the WIFI_SCAN_RESULT notification.
				if(responseCode != IWB_ResponseCode.Success) {
					if(responseCode == IWB_ResponseCode.Busy) {
						MainWindow.ShowMessageBox(Texts.Information, "지금 스캔 중 입니다.", MessageBoxImage.None, MessageBoxButton.OK);
						iwbWiFiInfo.status = WiFiStatus.Scanning;
					}
					else if(responseCode == IWB_ResponseCode.NicNotExit) {
						MainWindow.ShowMessageBox(Texts.Error, "WiFi모듈이 없습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
						iwbWiFiInfo.status = WiFiStatus.ModuleNotExists;
					}
					else {
						MainWindow.ShowMessageBox(Texts.Error, "스캔 실패: WiFi모듈이 바르게 연결 되었는지 확인하시기 바랍니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
						iwbWiFiInfo.status = WiFiStatus.ScanFailed;
					}

					// After a failure the list is emptied and the event is still raised, so
					// listeners see zero access points along with the failure status.
					iwbWiFiInfo.numofAP = 0;
					if(iwbWiFiInfo.listAP != null)
						iwbWiFiInfo.listAP.Clear();

					if(IWBWiFiInformationGot != null) IWBWiFiInformationGot(this, iwbWiFiInfo);
				}
				break;
			case IWB_RequestMessage.CONNECT_WIFI_AP:
				switch(responseCode) {
				case IWB_ResponseCode.Busy:
					MainWindow.ShowMessageBox(Texts.Information, "지금 연결 중 입니다.", MessageBoxImage.None, MessageBoxButton.OK);
					break;
				case IWB_ResponseCode.InvalidAuth:
					MainWindow.ShowMessageBox(Texts.Error, "패스워드가 일치하지 않습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
					break;
				case IWB_ResponseCode.NicNotExit:
					MainWindow.ShowMessageBox(Texts.Error, "WiFi모듈이 없습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
					break;
				case IWB_ResponseCode.NoSuchRecord:
					MainWindow.ShowMessageBox(Texts.Error, "해당 ID를 갖는 AP가 없습니다.\n'찾기'로 AP목록을 업데이트 하시기 바랍니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
					break;
				case IWB_ResponseCode.Failure:
					MainWindow.ShowMessageBox(Texts.Error, "연결할 수 없습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
					break;
				default:
					// Unnamed codes below 128 show nothing, and codes of 128 and above are shown
					// with their number.
					if((byte)responseCode >= 128)
						MainWindow.ShowMessageBox(Texts.Error, string.Format("연결 중 오류가 발생했습니다. (오류코드:{0})", (byte)responseCode), MessageBoxImage.Hand, MessageBoxButton.OK);
					break;
				}
				break;
			}
		}
		#endregion

		#region OnIWBInquiryResponseReceived
		/// <summary>
		/// Handles replies to inquiries. Most cases parse only when the code is Success, but
		/// INSTALLED_APP_INFO, APP_UPDATE_FILE_INFO and STREAMING_STATUS also act on other codes.
		/// </summary>
		void OnIWBInquiryResponseReceived(byte[] packet)
		{
			var responseCode = (IWB_ResponseCode)packet[6];
			var inqrType = (IWB_InquiryMessage)packet[5];

			switch(inqrType) {
			case IWB_InquiryMessage.SERVICE_READY:
				if(responseCode == IWB_ResponseCode.Success) {
					if(!isRMSVersionGot)
						SendCommand(Command.GET_RMS_FIRMWARE_VERSION, 0);

					// Only these two controller models go on to ask for board information, which
					// starts the rest of the start-up chain.
					if(_controllerModel == CalnoRix.ControllerModel.ZALBEFEN_2000 || _controllerModel == CalnoRix.ControllerModel.BLED_SW86) {
						var payload = new byte[1] { 0 };
						SendIWBInquiry(IWB_InquiryMessage.IWB_INFORMATION, payload);
					}

					isIWBServiceReady = true;
				}
				else {
					if(!isRMSVersionGot)
						SendCommand(Command.GET_RMS_FIRMWARE_VERSION, 0);

					if(_controllerModel == CalnoRix.ControllerModel.ZALBEFEN_2000 || _controllerModel == CalnoRix.ControllerModel.BLED_SW86) {
						if(!isIWBBoardAppInfoGot) {
							var payload = new byte[1] { 0 };
							SendIWBInquiry(IWB_InquiryMessage.INSTALLED_APP_INFO, payload);
						}
					}
					// The service is not ready yet, so a one-shot timer fires
					// TimerCallback_WaitIWBServiceReadyTimeout after 1000 ms. A new Timer replaces
					// the field each time this branch runs.
					timerWaitIWBServiceReady = new Timer(TimerCallback_WaitIWBServiceReadyTimeout);
					timerWaitIWBServiceReady.Change(1000, Timeout.Infinite);
				}
				break;
			case IWB_InquiryMessage.WIFI_AP_LIST:
				if(responseCode == IWB_ResponseCode.Success) {
					iwbWiFiInfo.numofAP = packet[7];
					// A value below 128 is the index of the selected access point. 253, 254 and
					// 255 each set a specific status, and any other value of 128 or more only
					// clears the selection.
					if(packet[8] < 128) {
						iwbWiFiInfo.indexSelectedAP = packet[8];
					}
					else {
						iwbWiFiInfo.indexSelectedAP = -1;
						if(packet[8] == 253)
							iwbWiFiInfo.status = WiFiStatus.Inactivated;
						else if(packet[8] == 254)
							iwbWiFiInfo.status = WiFiStatus.ModuleNotExists;
						else if(packet[8] == 255)
							iwbWiFiInfo.status = WiFiStatus.APNotSelected;
					}
					// Retrieval always starts at index 0. Each WIFI_AP reply then asks for the
					// next index until numofAP entries have been received.
					iwbWiFiInfo.indexRetrievingAP = 0;
					if(iwbWiFiInfo.numofAP > 0) {
						var payload = new byte[1] { (byte)iwbWiFiInfo.indexRetrievingAP };
						SendIWBInquiry(IWB_InquiryMessage.WIFI_AP, payload);
					}
					else {
						if(IWBWiFiInformationGot != null) IWBWiFiInformationGot(this, iwbWiFiInfo);
					}
				}
				break;
			case IWB_InquiryMessage.WIFI_AP:
				if(responseCode == IWB_ResponseCode.Success) {
					WiFiAPInformation wifiAP = new WiFiAPInformation();

					var indexAP = packet[7];

					// The SSID is length-prefixed. For example, if packet[8] is 4, the name is in
					// bytes 9 to 12, the flags byte is at 13 and the strength is at 14.
					int index = 8;
					wifiAP.ssid = System.Text.Encoding.Default.GetString(packet, index + 1, packet[index]);					
					index += 1 + packet[index];

					var newStatus				= packet[index++];
					// In the flags byte, bit 0 means secured, bit 1 marks this access point as the
					// selected one, and bit 2 means connected.
					wifiAP.secured		= ((newStatus & 0x01) == 0)? false: true;
					if ((newStatus  & 0x02) != 0)	{
						iwbWiFiInfo.indexSelectedAP = indexAP;
					}
					wifiAP.connected	= ((newStatus  & 0x04) == 0)? false: true;
					wifiAP.strength		= (SignalStrength)packet[index++];

					// The entry for index 0 starts a fresh list, so a new round of retrieval
					// replaces the old entries instead of adding to them.
					if(iwbWiFiInfo.listAP == null)	
						iwbWiFiInfo.listAP = new List<WiFiAPInformation>();
					else if (indexAP == 0)
							iwbWiFiInfo.listAP.Clear();

					iwbWiFiInfo.listAP.Add(wifiAP);

					// The event is raised once, after the last access point arrives, not once per
					// entry.
					if (++iwbWiFiInfo.indexRetrievingAP < iwbWiFiInfo.numofAP) {
						var payload = new byte[1] { (byte)iwbWiFiInfo.indexRetrievingAP };
						SendIWBInquiry(IWB_InquiryMessage.WIFI_AP, payload);
					}
					else {
						if(IWBWiFiInformationGot != null) IWBWiFiInformationGot(this, iwbWiFiInfo);
					}
				}
				break;
			case IWB_InquiryMessage.DISPLAY_CONFIGURATION:
				if(responseCode == IWB_ResponseCode.Success) {
					int index = 7;
					iwbConfig.autoDisplayConfig = (packet[index++] == 0)? false: true;
					iwbConfig.defaultDisplayTemplateID = packet[index++];
					iwbConfig.lecturerDisplayTemplateID = packet[index++];
					iwbConfig.writingDisplayTemplateID  = packet[index++];
					iwbConfig.studentDisplayTemplateID  = packet[index++];

					if(IWBConfigurationGot != null) IWBConfigurationGot(this, iwbConfig);

					// Wi-Fi details are requested only when IWB_INFORMATION has reported a board.
					if (isIWBBoardPresent) {
						SendIWBInquiry(IWB_InquiryMessage.WIFI_AP_LIST, null);
					}
				}
				break;
			case IWB_InquiryMessage.INSTALLED_APP_INFO:
				// If the reply is not Success, the version stays 0.0.0, and listeners still get
				// that zero version.
				var iwbAppInfoVersionNumber = new byte[3];
				if(responseCode == IWB_ResponseCode.Success) {
					int index = 7;
					iwbAppInfoVersionNumber[0] = packet[index++];
					iwbAppInfoVersionNumber[1] = packet[index++];
					iwbAppInfoVersionNumber[2] = packet[index++];
				}

				if(IWBInstalledApplicationInfoGot != null) IWBInstalledApplicationInfoGot(this, iwbAppInfoVersionNumber);
				if(isIWBServiceReady) {
					// Display configuration is requested only when the service is ready and an app
					// version other than 0.0.0 was reported.
					if (iwbAppInfoVersionNumber[0] != 0 || iwbAppInfoVersionNumber[1] != 0 || iwbAppInfoVersionNumber[2] != 0) {
						SendIWBInquiry(IWB_InquiryMessage.DISPLAY_CONFIGURATION, null);
					}
				}

				// This is set even after a failed reply, so later SERVICE_READY and
				// IWB_INFORMATION handling will not ask for app info again.
				isIWBBoardAppInfoGot = true;

				break;
			case IWB_InquiryMessage.APP_UPDATE_FILE_INFO:
				byte[] versionNumber = new byte[3];
				int index1 = 7;
				string message = null;
				string filepath = "";
				switch(responseCode) {
				case IWB_ResponseCode.Success:
				case IWB_ResponseCode.InvalidFile:
				case IWB_ResponseCode.InvalidFileVersion:
					// For these three codes the payload holds a length-prefixed file path followed
					// by a three-byte version, and the code only selects the message text.
					filepath = System.Text.Encoding.Default.GetString(packet, index1 + 1, packet[index1]);
					index1 += 1 + packet[index1];
					versionNumber[0] = packet[index1++];
					versionNumber[1] = packet[index1++];
					versionNumber[2] = packet[index1++];

					if (responseCode == IWB_ResponseCode.InvalidFile) {
						message = "잘못된 파일입니다.";
					} else if (responseCode == IWB_ResponseCode.InvalidFileVersion) {
						message = "업데이트 할 수 없는 버전입니다.";
					} else {
						message = null;
					}
					break;
				default:
					if(responseCode == IWB_ResponseCode.NoDisk) {
						message = "디스크 없음";
					}
					else if(responseCode == IWB_ResponseCode.NoSuchRecord) {
						message = "업데이트 파일 없음";
					}
					else if(responseCode == IWB_ResponseCode.Failure) {
						message = "파일 확인 실패";
					}
					else {
						message = "알 수 없는 에러 발생";
					}

					// Other codes retry through a one-second timer and return without raising the
					// event. The counter reaches 1, 2 and 3 on the first three failures, so only
					// the fourth failure reports to listeners, with an empty path and a 0.0.0
					// version.
					if(++countIWBUSBCheck < 4) {
						timerRecheckIWBUSBMemory = new Timer(TimerCallback_RecheckIWBUSBMemoryTimeout);
						timerRecheckIWBUSBMemory.Change(1000, Timeout.Infinite);
						return;
					}
					break;
				}

				if(IWBUpdateFileInfoGot != null) IWBUpdateFileInfoGot(this, message, filepath, versionNumber);
				break;
			// The response code is not checked here. The elapsed time is read as hours, minutes
			// and seconds from bytes 10, 11 and 12.
			case IWB_InquiryMessage.STREAMING_STATUS:
				var status = new StreamingStatus();

				status.streamingRecording	= (StreamingRecording) packet[7];
				status.elapsed = new TimeSpan(packet[10], packet[11], packet[12]);

				if(StreamingStatusGot != null) StreamingStatusGot(this, status);
				break;
			case IWB_InquiryMessage.STREAMING_CONFIGURATION:
				if(responseCode == IWB_ResponseCode.Success) {
					int index = 7;
					streamingConfig.isStreamingRecordingAllowed = (packet[index++] == 0)? false: true;
					// The maximum duration is a big-endian 16-bit value. For example, the bytes
					// 0x01 and 0x2C give 300.
					streamingConfig.maxDuration	= packet[index++] << 8;
					streamingConfig.maxDuration |= packet[index++];
					streamingConfig.videoQuality = (VideoQuality)packet[index++];
					streamingConfig.audioQuality = (AudioQuality)packet[index++];

					// The countdown byte is read only when the frame is long enough to hold it.
					// Shorter frames set it to 0.
					if(packet[0] > 13) {
						streamingConfig.countDownSeconds = packet[index++];
					}
					else {
						streamingConfig.countDownSeconds = 0;
					}

					if(StreamingConfigurationGot != null) StreamingConfigurationGot(this, streamingConfig);
				}
				break;
			case IWB_InquiryMessage.RECORDING_CONFIGURATION:
				if(responseCode == IWB_ResponseCode.Success) {
					int index = 7;
					index++;	// skip size code

					recordingConfig.maxDuration	= packet[index++] << 8;
					recordingConfig.maxDuration |= packet[index++];
					recordingConfig.videoQuality = (VideoQuality)packet[index++];
					recordingConfig.audioQuality = (AudioQuality)packet[index++];


					if(RecordingConfigurationGot != null) RecordingConfigurationGot(this, recordingConfig);

					// Receiving the recording configuration triggers the next request in sequence,
					// a request for the file-transfer configuration.
					SendCommand(Command.GET_FILE_TRANSFER_CONFIGURATION, 0);
				}
				break;
			case IWB_InquiryMessage.YOUTUBE_USER_ACCOUNT:
				if(responseCode == IWB_ResponseCode.Success) {
					// The waiting thread is signalled before the account data is parsed and passed
					// on to listeners.
					waitResponse.Set();

					var accountInfo = new LivecastUserInfo();
					int index = 7;
					byte count = packet[index++];

					accountInfo.HasAccountLinked = (packet[index++] == 0)? false: true;
					// The e-mail address is length-prefixed at the current index.
					accountInfo.AccountEmail = System.Text.Encoding.Default.GetString(packet, index + 1, packet[index]);
					if(OnLivecastUserInfoReceived != null) OnLivecastUserInfoReceived(this, accountInfo);
				}
				break;
			case IWB_InquiryMessage.YOUTUBE_AUTH_SITE_INFO:
				if(responseCode == IWB_ResponseCode.Success) {
					int index = 7;
					// Long text arrives in chunks. Each chunk header holds a 16-bit total length,
					// a 16-bit offset and an 8-bit chunk size, and the chunk data starts at byte
					// 12.
					int stringTotal = packet[index++] << 8;
					stringTotal |= packet[index++];
					int stringOffset = packet[index++] << 8;
					stringOffset |= packet[index++];
					int stringSize = packet[index++];

					// A chunk is dropped if its size is more than the 244 bytes left after the
					// header, or if it would run past the declared total.
					if(stringSize > 256 - index || stringOffset + stringSize > stringTotal)
						return;

					// Offset 0 starts a new buffer. A later chunk is accepted only if a buffer at
					// least as long as the total already exists.
					if(stringOffset == 0)
						dataContinuous = new byte[stringTotal];
					else if(dataContinuous == null || dataContinuous.Length < stringTotal)
						return;

					Array.Copy(packet, index, dataContinuous, stringOffset, stringSize);

					// The text is parsed once a chunk ends exactly at the total. For example, with
					// a total of 300, chunks at offsets 0 (200 bytes) and 200 (100 bytes) complete
					// it.
					if(stringTotal == stringOffset + stringSize) {
						var authSiteInfo = new LiveAuthSiteInfo();
						try {
							index = 0;
							// The assembled data is a count byte, a 16-bit big-endian URL length,
							// the URL itself, and then a length-prefixed user code. If parsing
							// throws, the method returns and no event is raised.
							byte count = dataContinuous[index++];

							int siteUrlLength = (dataContinuous[index++] << 8);
							siteUrlLength |= (dataContinuous[index++]);;
							authSiteInfo.SiteUrl = System.Text.Encoding.Default.GetString(dataContinuous, index, siteUrlLength);
							index += siteUrlLength;
							authSiteInfo.UserCode = System.Text.Encoding.Default.GetString(dataContinuous, index + 1, dataContinuous[index]);
						}
						catch(Exception e) {
							return;
						}

						if(OnLivecastAuthSiteInfoReceived != null) OnLivecastAuthSiteInfoReceived(this, authSiteInfo);
					}
				}
				break;
			case IWB_InquiryMessage.STREAMING_PLATFORM_SETTINGS:
				if(responseCode == IWB_ResponseCode.Success) {
					var platformSettings = new LivecastPlatformSettings();
					int index = 7;
					// The platform byte decides which settings object is filled and how many
					// length-prefixed strings follow. YouTube has an account-link flag and a
					// stream key, Facebook has a stream key, and Custom has a server URL and a
					// stream key.
					LivecastPlatform platform = (LivecastPlatform)packet[index++];
					platformSettings.Platform = platform;
					platformSettings.IsCurrentPlatform = (packet[index++] == 0)? false: true;

					if(platform == LivecastPlatform.YouTube) {
						var settings = new LivecastYouTubeSettings();
						platformSettings.YouTubeSettings = settings;
						settings.IsAccountLinkEnabled = (packet[index++] == 0)? false: true;
						settings.StreamKey = System.Text.Encoding.Default.GetString(packet, index + 1, packet[index]);
						index += 1 + packet[index];
					}
					else if(platform == LivecastPlatform.Facebook) {
						var settings = new LivecastFacebookSettings();
						platformSettings.FacebookSettings = settings;
						settings.StreamKey = System.Text.Encoding.Default.GetString(packet, index + 1, packet[index]);
						index += 1 + packet[index];
					}
					else if(platform == LivecastPlatform.Custom) {
						var settings = new LivecastCustomSettings();
						platformSettings.CustomSettings = settings;
						settings.ServerUrl = System.Text.Encoding.Default.GetString(packet, index + 1, packet[index]);
						index += 1 + packet[index];
						settings.StreamKey = System.Text.Encoding.Default.GetString(packet, index + 1, packet[index]);
						index += 1 + packet[index];
					}

					if(OnLivecastPlatformSettingsReceived != null) OnLivecastPlatformSettingsReceived(this, platformSettings);

					// Each platform-settings reply triggers a request for the streaming
					// on-screen-display configuration.
					SendCommand(Command.GET_STREAMING_OSD_CONFIGURATION, 0);
				}
				break;
			case IWB_InquiryMessage.IWB_INFORMATION:
				// Display configuration is requested next by default. This is skipped only when an
				// app-info inquiry was just sent, because that reply requests display
				// configuration itself.
				bool sendNext = true;

				if(responseCode == IWB_ResponseCode.Success) {
					// The board-present flag is stored both in the field that gates later steps
					// and in the information passed to listeners.
					isIWBBoardPresent = packet[7] == 0? false : true;
					iwbInfo.isIWBBoardPresent = isIWBBoardPresent;
					if(isIWBBoardPresent) {
						if (!isIWBBoardAppInfoGot) {
							var payload = new byte[1] { 0 };
							SendIWBInquiry(IWB_InquiryMessage.INSTALLED_APP_INFO, payload);

							sendNext = false;
						}
					}


					if(IWBInformationGot != null) IWBInformationGot(this, iwbInfo);
				}

				if(sendNext)
					SendIWBInquiry(IWB_InquiryMessage.DISPLAY_CONFIGURATION, null);
				break;
			case IWB_InquiryMessage.RECORDING_PROFILE_CONFIGURATION:
				if(responseCode == IWB_ResponseCode.Success) {
					int index = 7;
					// Each of the three profiles takes 3 bytes: a frame-rate byte, where 0 means
					// 60 fps and any other value means 30 fps, followed by a big-endian bitrate in
					// kbps.
					recordingProfileConfig.highQualityProfile.frameRate				= (packet[index++] == 0)? FrameRate.FR_60fps: FrameRate.FR_30fps;
					recordingProfileConfig.highQualityProfile.bitrateKbps				 = (ushort)(packet[index++] << 8);
					recordingProfileConfig.highQualityProfile.bitrateKbps				|= packet[index++];
					recordingProfileConfig.mediumQualityProfile.frameRate			= (packet[index++] == 0)? FrameRate.FR_60fps: FrameRate.FR_30fps;
					recordingProfileConfig.mediumQualityProfile.bitrateKbps			= (ushort)(packet[index++] << 8);
					recordingProfileConfig.mediumQualityProfile.bitrateKbps			|= packet[index++];
					recordingProfileConfig.lowQualityProfile.frameRate					= (packet[index++] == 0)? FrameRate.FR_60fps: FrameRate.FR_30fps;
					recordingProfileConfig.lowQualityProfile.bitrateKbps				= (ushort)(packet[index++] << 8);
					recordingProfileConfig.lowQualityProfile.bitrateKbps				|= packet[index++];

					if(RecordingProfileConfigurationGot != null) RecordingProfileConfigurationGot(this, recordingProfileConfig);
				}
				break;
			}
		}
		#endregion

		#region OnIWBNotificationReceived
		/// <summary>
		/// Handles messages the board sends without being asked. There is no response code at byte
		/// 6, and fields start at byte 7.
		/// </summary>
		void OnIWBNotificationReceived(byte[] packet)
		{
			var notiType = (IWB_NotificationMessage)packet[5];

			switch(notiType) {
			case IWB_NotificationMessage.WIFI_SCAN_RESULT:
				iwbWiFiInfo.numofAP = packet[7];
				// An access-point count of 254 or 255 is an error code, not a count. It is turned
				// into a status and a count of 0.
				if(iwbWiFiInfo.numofAP == 254 || iwbWiFiInfo.numofAP == 255) {
					MainWindow.ShowMessageBox(Texts.Error, "스캔 실패: WiFi모듈이 바르게 연결 되었는지 확인하시기 바랍니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
					iwbWiFiInfo.numofAP = 0;
					if(iwbWiFiInfo.listAP != null)
						iwbWiFiInfo.listAP.Clear();

					if(packet[7] == 254)
						iwbWiFiInfo.status = WiFiStatus.ModuleNotExists;
					else if(packet[7] == 255)
						iwbWiFiInfo.status = WiFiStatus.ScanFailed;
				}
				else {
					// A selection byte of 128 or more means no access point is selected.
					iwbWiFiInfo.indexSelectedAP = packet[8] >= 128? -1 : packet[8];
					iwbWiFiInfo.indexRetrievingAP = 0;

					if(iwbWiFiInfo.indexSelectedAP == -1)
						iwbWiFiInfo.status = WiFiStatus.APNotSelected;
				}

				// This uses the same WIFI_AP retrieval chain as the WIFI_AP_LIST reply.
				if (iwbWiFiInfo.numofAP > 0) {
					var payload = new byte[1] { (byte)iwbWiFiInfo.indexRetrievingAP };
					SendIWBInquiry(IWB_InquiryMessage.WIFI_AP, payload);
				}
				else {
					if(IWBWiFiInformationGot != null) IWBWiFiInformationGot(this, iwbWiFiInfo);
				}
				break;
			case IWB_NotificationMessage.WIFI_AP_CONNECTION_RESULT:
				// Byte 7 is the index of the access point just connected, and byte 8 is the result
				// code.
				IWB_ResponseCode status = (IWB_ResponseCode)packet[8];
				if(status == IWB_ResponseCode.Success) {
					int indexConnectedwifi = packet[7];
					// The list is updated only if the index falls inside the known list. The
					// success message is shown either way.
					if(iwbWiFiInfo.listAP != null && indexConnectedwifi < iwbWiFiInfo.listAP.Count) {
						WiFiAPInformation wifiAP;
						// Every entry's connected flag is cleared before the new one is set, so
						// exactly one entry is marked connected. Each entry is copied out, changed
						// and stored back.
						for(int j = 0; j < iwbWiFiInfo.listAP.Count; j++) {
							if(iwbWiFiInfo.listAP[j].connected) {
								wifiAP = iwbWiFiInfo.listAP[j];
								wifiAP.connected = false;
								iwbWiFiInfo.listAP[j] = wifiAP;
							}
						}

						wifiAP = iwbWiFiInfo.listAP[indexConnectedwifi];
						wifiAP.connected = true;
						iwbWiFiInfo.listAP[indexConnectedwifi] = wifiAP;
						iwbWiFiInfo.indexSelectedAP = indexConnectedwifi;

						if(IWBWiFiInformationGot != null)
							IWBWiFiInformationGot(this, iwbWiFiInfo);
					}

					MainWindow.ShowMessageBox(Texts.Information, "연결되었습니다.", MessageBoxImage.None, MessageBoxButton.OK);
				}

				// Success is not one of these codes, so after a success only the message above is
				// shown.
				if(status == IWB_ResponseCode.Busy) {
					MainWindow.ShowMessageBox(Texts.Information, "지금 연결 중 입니다.", MessageBoxImage.None, MessageBoxButton.OK);
				}
				else if(status == IWB_ResponseCode.InvalidAuth) {
					MainWindow.ShowMessageBox(Texts.Error, "패스워드가 일치하지 않습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
				}
				else if(status == IWB_ResponseCode.NicNotExit) {
					MainWindow.ShowMessageBox(Texts.Error, "WiFi모듈이 없습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
				}
				else if(status == IWB_ResponseCode.NoSuchRecord) {
					MainWindow.ShowMessageBox(Texts.Error, "해당 ID를 갖는 AP가 없습니다.\n'찾기'로 AP목록을 업데이트 하시기 바랍니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
				}
				else if(status == IWB_ResponseCode.Failure) {
					MainWindow.ShowMessageBox(Texts.Error, "연결할 수 없습니다.", MessageBoxImage.Hand, MessageBoxButton.OK);
				}
				else if((byte)status >= 128) {
					MainWindow.ShowMessageBox(Texts.Error, string.Format("연결 중 오류가 발생했습니다. (오류코드:{0})", (byte)status), MessageBoxImage.Hand, MessageBoxButton.OK);
				}
				break;
			case IWB_NotificationMessage.APP_UPDATE_RESULT:
				var resultCode = (IWB_ResponseCode)packet[7];
				string resultMessage = "";
				if(resultCode == IWB_ResponseCode.Success) {
					resultMessage = "업데이트 성공";
					// After a successful update the board's state flags are cleared and the
					// start-up chain begins again with a SERVICE_READY inquiry.
					isIWBServiceReady = false;
					isIWBBoardAppInfoGot = false;
					isIWBBoardPresent = false;
					SendIWBInquiry(IWB_InquiryMessage.SERVICE_READY, null);
				}
				else if(resultCode == IWB_ResponseCode.Busy) {
					resultMessage = "업데이트 중 입니다.";
				}
				else if(resultCode == IWB_ResponseCode.NoDisk) {
					resultMessage = "디스크 없음";
				}
				else if(resultCode == IWB_ResponseCode.NoSuchRecord) {
					resultMessage = "업데이트 파일 없음";
				}
				else if(resultCode == IWB_ResponseCode.InvalidFile) {
					resultMessage = "잘못된 파일입니다.";
				}
				else if(resultCode == IWB_ResponseCode.InvalidFileVersion) {
					resultMessage = "업데이트 할 수 없는 버전입니다.";
				}
				else if(resultCode == IWB_ResponseCode.Failure) {
					resultMessage = "업데이트 실패";
				}
				else {
					resultMessage = "알 수 없는 에러 발생";
				}

				if(IWBUpdateResultGot != null)
					IWBUpdateResultGot(this, resultCode == IWB_ResponseCode.Success, resultMessage);
				break;
			case IWB_NotificationMessage.STREAMING_STATUS_CHANGED:
				// A state byte of 1 becomes the boolean argument. Byte 8 is passed only when the
				// state byte is 2, and 0 otherwise.
				if(StreamingStatusChanged != null)
					StreamingStatusChanged(this, packet[7] == 1, packet[7] == 2? packet[8] : (byte)0);
				break;
			case IWB_NotificationMessage.YOUTUBE_ACCOUNT_REQ_RESULT:
				// The payload is copied only when the declared length is at least 8 and fits
				// within the array. It runs from byte 7 up to the checksum byte. For example, a
				// length of 12 copies 4 bytes, bytes 7 to 10.
				if(packet[0] < 8 || packet[0] > packet.Length)
					break;
				byte[] yaccountInfo = new byte[packet[0] - 8];
				Array.Copy(packet, 7, yaccountInfo, 0, yaccountInfo.Length);
				OnLiveAccountReqResultReceived(yaccountInfo);
				break;
			case IWB_NotificationMessage.INTERNET_CONNECTION_TEST_RESULT:
				if(packet[0] < 8 || packet[0] > packet.Length)
					break;
				byte[] testResult = new byte[packet[0] - 8];
				Array.Copy(packet, 7, testResult, 0, testResult.Length);
				OnInternetConnectionTestResultReceived(testResult);
				break;
			case IWB_NotificationMessage.STREAMING_CONFIGURATION_CHANGED:
				// The mask bits select which fields to update from fixed positions. Bit 0 is byte
				// 8, bit 1 is bytes 9 and 10, bit 2 is bytes 11 and 12, and bit 3 is byte 13. The
				// event is raised even if the mask is 0.
				var mask = packet[7];
				if((mask & 0x01) != 0) {
					streamingConfig.isStreamingRecordingAllowed = (packet[8] == 0)? false: true;
				}
				if((mask & 0x02) != 0) {
					streamingConfig.maxDuration	= packet[9] << 8;
					streamingConfig.maxDuration |= packet[10];
				}
				if((mask & 0x04) != 0) {
					streamingConfig.videoQuality = (VideoQuality)packet[11];
					streamingConfig.audioQuality = (AudioQuality)packet[12];
				}
				if((mask & 0x08) != 0) {
					streamingConfig.countDownSeconds = packet[13];
				}


				if(StreamingConfigurationGot != null) StreamingConfigurationGot(this, streamingConfig);
				break;
			case IWB_NotificationMessage.RECORDING_CONFIGURATION_CHANGED:
				// The recording variant acts on bits 1 and 2 only, at the same byte positions as
				// the streaming variant.
				mask = packet[7];
				if((mask & 0x02) != 0) {
					recordingConfig.maxDuration	= packet[9] << 8;
					recordingConfig.maxDuration |= packet[10];
				}
				if((mask & 0x04) != 0) {
					recordingConfig.videoQuality = (VideoQuality)packet[11];
					recordingConfig.audioQuality = (AudioQuality)packet[12];
				}


				if(RecordingConfigurationGot != null) RecordingConfigurationGot(this, recordingConfig);
				break;
			case IWB_NotificationMessage.DISPLAY_CONFIGURATION_CHANGED:
				// Bit 0 updates the automatic flag, bit 1 the default template, and bit 2 the
				// three role templates together.
				mask = packet[7];

				if((mask & 0x01) != 0)
					iwbConfig.autoDisplayConfig = (packet[8] == 0)? false: true;

				if((mask & 0x02) != 0)
					iwbConfig.defaultDisplayTemplateID = packet[9];

				if((mask & 0x04) != 0) {
					iwbConfig.lecturerDisplayTemplateID = packet[10];
					iwbConfig.writingDisplayTemplateID = packet[11];
					iwbConfig.studentDisplayTemplateID = packet[12];
				}


				if(IWBConfigurationGot != null) IWBConfigurationGot(this, iwbConfig);
				break;
			}
		}		
		#endregion

		#region RetrieveCDCComPort
		/// <summary>
		/// Finds a newly appeared serial port by taking the ports present before away from the
		/// current scan. It returns the first one left, or an empty string if none appeared.
		/// </summary>
		string RetrieveCDCComPort(List<string > namesPrevious)
		{
			string comName = "";

			List<string > namesNow = Utilities.ScanSerialPort();
			foreach (string port in namesPrevious) {
				// Remove takes away one occurrence per name in the previous list.
				namesNow.Remove(port);
			}

			if (namesNow.Count > 0) {
				comName = namesNow[0];
			}

			return comName;
		}
		#endregion

		#region communications_ConnectionStatusChanged
		/// <summary>
		/// Passes the communication layer's status on to this object's listeners, with this object
		/// as the sender.
		/// </summary>
		void communications_ConnectionStatusChanged(Communications sender, ConnectionStatus connectionStatus)
		{
			if(ConnectionStatusChanged != null) ConnectionStatusChanged(this, connectionStatus);
		}
		#endregion
	}
}
