/*
 * Tests the settings file round trip and its broken-file fallback. Against a controller process
 * from ControllerStandIn, it also tests reading the model over TCP, failing to connect where
 * nothing listens, and storing a general configuration across two connections. The assembly
 * attribute turns off parallel runs for the whole test assembly, since its tests share static
 * state such as Settings, MainWindow.Messages, WbRemote.Instance and the data folder variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalnoRix.Tests
{
    public class ProtocolTests
    {
        // CalnoRix keeps its settings in the user's data folder: point it at a temporary one before any test runs
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            // A GUID folder name keeps runs apart; FullName gives its absolute path.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CalnoRixTests_" + Guid.NewGuid().ToString("N"))).FullName;
            // This is set from a module initializer, which runs before other code of the module,
            // so a settings path computed from it already points here; the first assertion of
            // SettingsSavedAndLoadedBack checks that.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            // The folder outlives each test and is removed, with its contents, only when the
            // process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsSavedAndLoadedBack()
        {
            Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), Settings.DefaultConfigPath);
            Settings.remoteSettings.IPAddress = "10.1.2.3";
            Settings.remoteSettings.Port = 5050;
            Settings.remoteSettings.Baudrate = "115200";
            Settings.systemSettings.RecentFirmwareFile = "fw.bin";
            Settings.systemSettings.ViewAsASCII = true;
            new Settings().Save();
            // Replacing both static objects with fresh defaults after saving shows that the values
            // below really come from Load.
            Settings.remoteSettings = new RemoteSettings();
            Settings.systemSettings = new SystemSettings();

            new Settings().Load();

            Assert.Equal(("10.1.2.3", (ushort)5050, "115200"), (Settings.remoteSettings.IPAddress, Settings.remoteSettings.Port, Settings.remoteSettings.Baudrate));
            Assert.Equal(("fw.bin", true), (Settings.systemSettings.RecentFirmwareFile, Settings.systemSettings.ViewAsASCII));

            File.WriteAllText(Settings.DefaultConfigPath, "<Settings><RemoteSettings>");
            new Settings().Load();
            Assert.Equal("127.0.0.1", Settings.remoteSettings.IPAddress);
        }

        [Fact]
        public void ConnectOverTcpGivesTheModel()
        {
            using (var standIn = new ControllerStandIn(3))
            using (JALRATRARemoteControl remoteControl = standIn.Connect())
            {
                // Model 3 is expected to report as RLC_3000, over Ethernet, with four audio
                // sources.
                Assert.Equal(ControllerModel.RLC_3000, remoteControl.ControllerModel);
                Assert.Equal(ConnectionType.Ethernet, remoteControl.ConnectionType);
                Assert.Equal(4, remoteControl.NumofAudioSource);

                remoteControl.Disconnect();
                // The status is checked right after Disconnect returns, with no waiting.
                Assert.Equal(ConnectionStatus.Disconnected, remoteControl.ConnectionStatus);
            }
        }

        [Fact]
        public void ConnectWhereNothingListensGivesTheErrorAndStaysDisconnected()
        {
            int port;
            // The process is killed when this using ends, so the port it listened on has no
            // listener when Connect tries it.
            using (var standIn = new ControllerStandIn(2))
                port = standIn.Port;
            using (var remoteControl = new JALRATRARemoteControl())
            {
                // A refused connection makes Connect return false, leave the status Disconnected
                // and show the unable-to-connect error.
                Assert.False(remoteControl.Connect("127.0.0.1", (ushort)port));
                Assert.Equal(ConnectionStatus.Disconnected, remoteControl.ConnectionStatus);
                Assert.Contains((Languages.Texts.Error, Languages.Texts.UnableToConnect), MainWindow.Messages);
            }
        }

        [Fact]
        public void GeneralConfigurationSetIsReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var got = new Events<GeneralConfiguration>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.GeneralConfigurationGot += (s, c) => got.Add(c)))
                {
                    GeneralConfiguration config = got.Next();
                    // Several fields of the configuration sent on connecting are changed and
                    // written back in one set; the second connection must see each of them.
                    config.inputSourceWhenStart = 2;
                    config.macAddressForWOL = new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
                    config.exitWaitingTime = 3600;
                    config.sourceForHDMI2 = HDMIOutputSource.HDMI3;
                    config.isAmpPowerOffEnabledWhenExit = false;
                    Assert.True(remoteControl.SetGeneralConfiguration(config));
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                using (standIn.Connect(r => r.GeneralConfigurationGot += (s, c) => got.Add(c)))
                {
                    GeneralConfiguration config = got.Next();
                    Assert.Equal(2, config.inputSourceWhenStart);
                    Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, config.macAddressForWOL);
                    Assert.Equal(3600, config.exitWaitingTime);
                    Assert.Equal(HDMIOutputSource.HDMI3, config.sourceForHDMI2);
                    Assert.False(config.isAmpPowerOffEnabledWhenExit);
                }
            }
        }
    }
}
