/*
 * Drives the remote control end to end against a model 2 controller process started by
 * ControllerStandIn on loopback. The tests cover WiFi scan and connect, drive listing through the
 * FTP helper port, recording profiles, livecast linking, stream keys and recording files. Handlers
 * are attached in the Connect callback, before Connect runs, so what the controller sends on
 * connecting is queued in an Events and awaited with Next. To prove a change was stored, a test
 * sets it on one connection, calls AwaitTaken before closing, and reads it back on a second
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace CalnoRix.Tests
{
    public class IWBTests
    {
        [Fact]
        public void WiFiScanListsTheAPsAndConnectGoesToTheChosenOne()
        {
            // The using block kills the controller process and deletes its folder even when an
            // assertion fails.
            using (var standIn = new ControllerStandIn(2))
            {
                var wifi = new Events<(int selected, List<WiFiAPInformation> aps)>();
                // ToList stores a separate list for each event raised.
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.IWBWiFiInformationGot += (s, w) => wifi.Add((w.indexSelectedAP, w.listAP.ToList()))))
                {
                    // Takes the information sent on connecting, so the next Next returns the
                    // answer to the scan.
                    wifi.Next();
                    remoteControl.ScanWiFiAP();
                    var scanned = wifi.Next();
                    Assert.Equal(new[] { "Classroom-5G", "School-Guest", "Office-AP" }, scanned.aps.Select(ap => ap.ssid));
                    Assert.Equal(new[] { true, false, true }, scanned.aps.Select(ap => ap.secured));
                    Assert.Equal(new[] { SignalStrength.Excellent, SignalStrength.Good, SignalStrength.Fair }, scanned.aps.Select(ap => ap.strength));
                    Assert.Equal(new[] { true, false, false }, scanned.aps.Select(ap => ap.connected));
                    Assert.Equal(0, scanned.selected);

                    // Index 2 is the third AP in the scanned list; afterwards only it is connected
                    // and selected.
                    remoteControl.ConnectWiFiAP(2, "office-pass");
                    var connected = wifi.Next();
                    Assert.Equal(new[] { false, false, true }, connected.aps.Select(ap => ap.connected));
                    Assert.Equal(2, connected.selected);

                    // MainWindow.Messages is static and keeps what earlier tests showed, so the
                    // count taken here lets the check look only at messages added from now on.
                    int shown = MainWindow.Messages.Count;
                    // Index 3 lies past the three scanned APs, so the controller should answer
                    // with the no-such-AP error.
                    remoteControl.ConnectWiFiAP(3, "");
                    var noSuchAP = (Languages.Texts.Error, "해당 ID를 갖는 AP가 없습니다.\n'찾기'로 AP목록을 업데이트 하시기 바랍니다.");
                    // The message arrives on its own time, so SpinUntil polls for up to Timeout
                    // milliseconds, reading the list under its lock.
                    Assert.True(SpinWait.SpinUntil(() => { lock (MainWindow.Messages) return MainWindow.Messages.Skip(shown).Contains(noSuchAP); }, ControllerStandIn.Timeout));
                }
            }
        }

        [Fact]
        public void FtpServerDrivesListedAndChangedThroughTheHelper()
        {
            // With the helper, the constructor waits for the helper port, not the main port, to be
            // reported before returning.
            using (var standIn = new ControllerStandIn(2, ftpHelper: true))
            {
                var ftp = new Events<FileTransferConfiguration>();
                using (standIn.Connect(r => r.FileTransferConfigurationGot += (s, c) => ftp.Add(c)))
                {
                    // The address of the helper is taken from the file transfer configuration the
                    // controller sends on connecting, and its four bytes are written as a dotted
                    // quad.
                    byte[] ip = ftp.Next().ipAddress;
                    string address = string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
                    var replies = new Events<byte[]>();
                    var tcpRequest = new TcpRequest();
                    tcpRequest.DataReceived += (s, data) => replies.Add(data);
                    // An error becomes a two-byte reply starting with 0xEE, which no expected
                    // reply starts with, so Ask returns at once and the failed assertion shows the
                    // error code instead of a timeout.
                    tcpRequest.ErrorOccured += (s, error) => replies.Add(new[] { (byte)0xEE, (byte)error });
                    // each request as the panel's, 200 ms after the previous reply (TcpRequest takes no new request before then)
                    byte[] Ask(params byte[] data)
                    {
                        // The timer fires once, 200 ms after it is made, and is disposed when Next
                        // returns; Next waits up to Timeout for the reply.
                        using (new Timer(_ => tcpRequest.Request(address, (ushort)standIn.FtpHelperPort, data), null, 200, Timeout.Infinite))
                            return replies.Next();
                    }

                    // The third byte of each listing reply counts the drive letters after it: 2,
                    // then C and D.
                    Assert.Equal(new byte[] { 0x50, 0x01, 2, (byte)'C', (byte)'D' }, Ask(0x10, 0x01));
                    Assert.Equal(new byte[] { 0x50, 0x02, 1, (byte)'D' }, Ask(0x10, 0x02));
                    // This request names drive C, and the listing below then shows C where D was,
                    // so the change was kept.
                    Assert.Equal(new byte[] { 0x60, 0x01, (byte)'C' }, Ask(0x20, 0x01, 0x01, (byte)'C'));
                    Assert.Equal(new byte[] { 0x50, 0x02, 1, (byte)'C' }, Ask(0x10, 0x02));
                }
            }
        }

        [Fact]
        public void RecordingProfilesAndCountDownSetAreReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var streaming = new Events<StreamingConfiguration>();
                var profiles = new Events<RecordingProfileConfiguration>();
                // One subscribe action serves both connections, so both feed the same queues;
                // every item the first connection produces must be taken before the second
                // connects, or the read-back would see an old one.
                Action<JALRATRARemoteControl> subscribe = r =>
                {
                    r.StreamingConfigurationGot += (s, c) => streaming.Add(c);
                    r.RecordingProfileConfigurationGot += (s, c) => profiles.Add(c);
                };
                using (JALRATRARemoteControl remoteControl = standIn.Connect(subscribe))
                {
                    // Takes the streaming configuration sent on connecting; the countdown query
                    // answers 3 before any change.
                    streaming.Next();
                    Assert.Equal(3, remoteControl.GetStreamingRecordingCountDownSeconds());
                    remoteControl.SendRecordingProfileConfigurationQuery();
                    RecordingProfileConfiguration config = profiles.Next();
                    Assert.Equal((FrameRate.FR_60fps, (ushort)8000), (config.highQualityProfile.frameRate, config.highQualityProfile.bitrateKbps));

                    Assert.True(remoteControl.SetStreamingRecordingCountDownSeconds(10));
                    // The set is answered with a fresh streaming configuration carrying the new
                    // countdown.
                    Assert.Equal(10, streaming.Next().countDownSeconds);
                    config.highQualityProfile = new VideoQualityProfile { frameRate = FrameRate.FR_30fps, bitrateKbps = 6000 };
                    config.mediumQualityProfile = new VideoQualityProfile { frameRate = FrameRate.FR_60fps, bitrateKbps = 3500 };
                    // Only the bitrate changes here; the low profile keeps the frame rate read
                    // from the controller, which the read-back shows as 30 fps.
                    config.lowQualityProfile.bitrateKbps = 1200;
                    Assert.True(remoteControl.SetRecordingProfileConfiguration(config));
                    // Disposing right after the set could reset the connection with answers unread
                    // and lose the frame; AwaitTaken waits until the controller has handled it.
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                using (JALRATRARemoteControl remoteControl = standIn.Connect(subscribe))
                {
                    StreamingConfiguration streamingConfig = streaming.Next();
                    // The streaming configuration sent on the new connection carries the countdown
                    // of 10 set on the first one.
                    Assert.Equal((true, 120, 10), (streamingConfig.isStreamingRecordingAllowed, streamingConfig.maxDuration, streamingConfig.countDownSeconds));
                    remoteControl.SendRecordingProfileConfigurationQuery();
                    RecordingProfileConfiguration config = profiles.Next();
                    Assert.Equal((FrameRate.FR_30fps, (ushort)6000), (config.highQualityProfile.frameRate, config.highQualityProfile.bitrateKbps));
                    Assert.Equal((FrameRate.FR_60fps, (ushort)3500), (config.mediumQualityProfile.frameRate, config.mediumQualityProfile.bitrateKbps));
                    Assert.Equal((FrameRate.FR_30fps, (ushort)1200), (config.lowQualityProfile.frameRate, config.lowQualityProfile.bitrateKbps));
                }
            }
        }

        [Fact]
        public void LivecastAccountLinkedThroughTheAuthSiteThenUnlinked()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var users = new Events<LivecastUserInfo>();
                var sites = new Events<LiveAuthSiteInfo>();
                using (standIn.Connect(r =>
                {
                    // WbRemote.Instance is one shared object, bound here to this connection before
                    // the first replies arrive.
                    WbRemote.Instance.Device = r;
                    r.OnLivecastUserInfoReceived += (s, u) => users.Add(u);
                    r.OnLivecastAuthSiteInfoReceived += (s, i) => sites.Add(i);
                }))
                {
                    WbRemote remote = WbRemote.Instance;
                    remote.RefreshAccountInfo();
                    remote.RefreshLivecastPlatformSettings();
                    Assert.False(users.Next().HasAccountLinked);

                    remote.TestInternetConnection(out IWB_ResponseCode result);
                    Assert.Equal(IWB_ResponseCode.Success, result);
                    remote.StartLinkLivecastAccount(out result);
                    Assert.Equal(IWB_ResponseCode.Pending, result);
                    remote.Device.GetCurrentLivecastAuthSiteInfo();
                    LiveAuthSiteInfo site = sites.Next();
                    Assert.Equal(("https://www.google.com/device", "ABCD-EFGH"), (site.SiteUrl, site.UserCode));
                    remote.UserCode = site.UserCode;
                    var linkResults = new Events<IWB_ResponseCode>();
                    // The first callback runs if LiveAuthLinkCompletionWaitTime passes without
                    // completion and queues Timeout, while the second queues the result, so Next
                    // returns whichever comes first and must see Success.
                    remote.StartWaitAccountAuthCompletion(WbRemote.LiveAuthLinkCompletionWaitTime, () => linkResults.Add(IWB_ResponseCode.Timeout), linkResults.Add);
                    Assert.Equal(IWB_ResponseCode.Success, linkResults.Next());
                    remote.StopWaitAccountAuthCompletion();
                    remote.RefreshAccountInfo();
                    // The predicate skips any user info still queued from before the link took
                    // effect.
                    users.Next(u => u.HasAccountLinked);
                    // WbRemote's own properties must reflect the linked account and its address.
                    Assert.Equal((true, "teacher@example.com"), (remote.HasAccountLinked, remote.AccountEmail));

                    remote.StartUnlinkLivecastAccount(out result);
                    Assert.Equal(IWB_ResponseCode.Success, result);
                    remote.RefreshAccountInfo();
                    users.Next(u => !u.HasAccountLinked && u.AccountEmail != null);   // not the empty info raised for a missed reply
                    Assert.Equal((false, ""), (remote.HasAccountLinked, remote.AccountEmail));
                }
            }
        }

        [Fact]
        public void StreamKeyRefusedOrAppliedAndReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var platforms = new Events<LivecastPlatformSettings>();
                Action<JALRATRARemoteControl> subscribe = r =>
                {
                    WbRemote.Instance.Device = r;
                    r.OnLivecastPlatformSettingsReceived += (s, p) => platforms.Add(p);
                };
                using (standIn.Connect(subscribe))
                {
                    // Drops the platform settings sent on connecting, so the second connection's
                    // settings are the next item.
                    platforms.Next();
                    // A key of three groups is refused, while the five-group key below passes once
                    // trimmed and lower-cased.
                    Assert.False(WbRemote.CheckIfYouTubeStreamKeyValid(" ABCDEFGH-ijklmnop-QRST ".Trim().ToLowerInvariant()));

                    string key = " ABCD-1234-efgh-5678-IJKL\r\n".Trim().ToLowerInvariant();
                    Assert.True(WbRemote.CheckIfYouTubeStreamKeyValid(key));
                    WbRemote.Instance.StreamKey = key;
                    Assert.Equal(LivecastConfigMode.Manual, WbRemote.Instance.ConfigMode);
                    WbRemote.Instance.ApplyCurrentLivecastPlatformSettings();
                    // Waits until the controller has handled the applied settings before the
                    // connection closes and its unread answers could be dropped.
                    ControllerStandIn.AwaitTaken(WbRemote.Instance.Device);
                }
                using (standIn.Connect(subscribe))
                {
                    LivecastPlatformSettings settings = platforms.Next();
                    Assert.Equal((LivecastPlatform.YouTube, true), (settings.Platform, settings.IsCurrentPlatform));
                    // The key is stored as sent, in lower case, and account linking is off for
                    // this platform.
                    Assert.Equal((false, "abcd-1234-efgh-5678-ijkl"), (settings.YouTubeSettings.IsAccountLinkEnabled, settings.YouTubeSettings.StreamKey));
                }
            }
        }

        [Fact]
        public void RecordingFileMovedToUsbThenAllErased()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var disks = new Events<(byte error, long usbFree, (string, long)[] files)>();
                var moveResults = new Events<(byte result, byte errorCode)>();
                var moveStatus = new Events<(bool copying, long sizeCopied)>();
                var notifications = new Events<(RMSBoardNotification item, byte[] data)>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r =>
                {
                    // Files are reduced to (name, size) tuples, which compare by value, so one
                    // assertion checks the whole list in order.
                    r.RecordingDiskInformationGot += (s, d) => disks.Add((d.errorCode, d.usbRemainedCapacity, d.files.Select(f => (f.Name, f.Size)).ToArray()));
                    r.MovingRecordingFileResultGot += (s, result, errorCode) => moveResults.Add((result, errorCode));
                    r.MovingRecordingFileStatusGot += (s, copying, sizeCopied) => moveStatus.Add((copying, sizeCopied));
                    r.RMSBoardNotificationGot += (s, item, data) => notifications.Add((item, data));
                }))
                {
                    remoteControl.GetRecordingDiskInformation();
                    var disk = disks.Next();
                    // 8589934592 bytes is 8 GiB free on the USB memory; the two files are 700 MiB
                    // and 1200 MiB.
                    Assert.Equal(((byte)0, 8589934592L), (disk.error, disk.usbFree));
                    Assert.Equal(new[] { ("20240311_090000.mp4", 734003200L), ("20240311_101500.mp4", 1258291200L) }, disk.files);

                    remoteControl.MoveToUSBMemory(0);
                    Assert.Equal(((byte)1, (byte)0), moveResults.Next());
                    remoteControl.GetMovingRecordingFileStatus();
                    // Not copying, with all 734003200 bytes of file 0 copied, means the move is
                    // done; a result of (0, 0) follows the earlier (1, 0).
                    Assert.Equal((false, 734003200L), moveStatus.Next());
                    Assert.Equal(((byte)0, (byte)0), moveResults.Next());
                    remoteControl.GetRecordingDiskInformation();
                    disk = disks.Next();
                    // Free space drops by exactly the moved file: 8589934592 - 734003200 =
                    // 7855931392, and the file leaves the recording list.
                    Assert.Equal(((byte)0, 8589934592L - 734003200L), (disk.error, disk.usbFree));
                    Assert.Equal(new[] { ("20240311_101500.mp4", 1258291200L) }, disk.files);

                    remoteControl.EraseRecordingFiles();
                    // The erase result comes as a board notification; the predicate skips other
                    // notifications, and the first data byte must be 1.
                    var erased = notifications.Next(n => n.item == RMSBoardNotification.DELETE_ALL_RECORDING_FILES_RESULT);
                    Assert.Equal((byte)1, erased.data[0]);
                    remoteControl.GetRecordingDiskInformation();
                    Assert.Empty(disks.Next().files);
                }
            }
        }
    }
}
