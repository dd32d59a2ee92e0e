/*
 * Runs the remote control over a real serial device: each test starts a ControllerStandIn, and a
 * Bridge starts socat to expose a pty whose link path is opened like a COM port. The nested using
 * blocks create the Bridge after the ControllerStandIn, because it needs that object's Folder and
 * Port, and dispose it first. One test checks the reported model and that keep-alives hold the
 * link. The other uploads firmware over YMODEM and then reconnects to read the version.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

namespace CalnoRix.Tests
{
    /// <summary>Over a serial port: a pty that socat bridges to the stand-in's TCP port.</summary>
    public class SerialTests
    {
        /// <summary>
        /// Owns one socat process for the length of a test; the pty link lives inside the
        /// ControllerStandIn Folder.
        /// </summary>
        sealed class Bridge : IDisposable
        {
            readonly Process socat;
            public readonly string Port;

            public Bridge(ControllerStandIn standIn)
            {
                Port = Path.Combine(standIn.Folder, "ttyCalnoRix");
                // raw and echo=0 pass bytes through the pty unchanged, and the tcp address points
                // socat at the loopback port where ControllerStandIn listens.
                socat = Process.Start("socat", $"pty,link={Port},raw,echo=0 tcp:127.0.0.1:{standIn.Port}");
                var watch = Stopwatch.StartNew();
                // socat creates the link asynchronously, so this polls every 20 ms and fails the
                // test after ControllerStandIn.Timeout.
                while (!File.Exists(Port))
                {
                    Assert.True(watch.ElapsedMilliseconds < ControllerStandIn.Timeout, "socat made no pty");
                    Thread.Sleep(20);
                }
            }

            public void Dispose()
            {
                // The process is killed only while it still runs; WaitForExit then waits for it to
                // end before Dispose releases the handle.
                if (!socat.HasExited)
                    socat.Kill();
                socat.WaitForExit();
                socat.Dispose();
            }
        }

        [Fact]
        public void SerialConnectGivesTheModelAndKeepsAlive()
        {
            using (var standIn = new ControllerStandIn(2))
            using (var bridge = new Bridge(standIn))
            using (var remoteControl = new JALRATRARemoteControl())
            {
                var status = new Events<ConnectionStatus>();
                remoteControl.ConnectionStatusChanged += (sender, s) => status.Add(s);
                Assert.True(remoteControl.Connect(bridge.Port, 0, true));
                status.Next(s => s == ConnectionStatus.Connected);
                Assert.Equal((ControllerModel.ZALBEFEN_2000, ConnectionType.Serial), (remoteControl.ControllerModel, remoteControl.ConnectionType));

                // the keep-alive goes each second and three misses disconnect
                Assert.Throws<TimeoutException>(() => status.Next(s => s == ConnectionStatus.Disconnected, 5000));
                // The five-second wait spans several keep-alive periods, so a live connection here
                // shows they were answered.
                Assert.True(remoteControl.IsConnected);
            }
        }

        [Fact]
        public void FirmwareSentWithYmodemIsReceivedAndRaisesTheVersion()
        {
            using (var standIn = new ControllerStandIn(2))
            using (var bridge = new Bridge(standIn))
            {
                // The fixed seed 7 gives the same 5000-byte payload on every run.
                var firmware = new byte[5000];
                new Random(7).NextBytes(firmware);
                string file = Path.Combine(Directory.CreateDirectory(Path.Combine(standIn.Folder, "upload")).FullName, "ZALBEFEN_2000.bin");
                File.WriteAllBytes(file, firmware);

                // as UpdateFirmware: the update-mode command, then the file with YMODEM at 115200
                using (var port = new SerialPort(bridge.Port, 115200, Parity.None, 8, StopBits.One))
                {
                    port.Open();
                    port.Write(new byte[] { 0x03, 0x44, 0xB9 }, 0, 3);
                    Assert.True(new Ymodem(new SerialUpdateComm(port, new BackgroundWorker { WorkerReportsProgress = true })).Send(file));
                }
                Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(standIn.Folder, "ZALBEFEN_2000.bin")));

                using (var remoteControl = new JALRATRARemoteControl())
                {
                    var versions = new Events<(byte major, byte minor)>();
                    remoteControl.FirmwareVersionGot += (sender, major, minor) => versions.Add((major, minor));
                    Assert.True(remoteControl.Connect(bridge.Port, 115200, true));
                    // A fresh connection after the upload must report version 1.81.
                    Assert.Equal(((byte)1, (byte)81), versions.Next());
                }
            }
        }
    }
}
