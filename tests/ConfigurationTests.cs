using System;
using System.IO;
using Xunit;

namespace CalnoRix.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Sets the volume and mute of one audio source, then checks that a new connection reports
        /// them while another source keeps its own values.
        /// </summary>
        [Fact]
        public void AudioVolumeAndMuteSetAreReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var got = new Events<AudioStatus[]>();
                // Array.Clone makes a shallow copy, so each recorded entry is a separate array
                // rather than one the caller may reuse.
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.AudioStatusChanged += (s, a) => got.Add((AudioStatus[])a.Clone())))
                {
                    // Takes the first recorded status, from before the writes below, so the second
                    // connection's first event is the one checked.
                    got.Next();
                    remoteControl.SetAudioVolume((int)AudioSource_ZALBEFEN_2000.LineIn, 35);
                    remoteControl.SetAudioMute((int)AudioSource_ZALBEFEN_2000.LineIn, true);
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                using (standIn.Connect(r => r.AudioStatusChanged += (s, a) => got.Add((AudioStatus[])a.Clone())))
                {
                    // The first status recorded on the second connection must already hold the
                    // values written by the first.
                    AudioStatus[] status = got.Next();
                    Assert.Equal((35, true), (status[(int)AudioSource_ZALBEFEN_2000.LineIn].volume, status[(int)AudioSource_ZALBEFEN_2000.LineIn].mute));
                    Assert.Equal((20, false), (status[(int)AudioSource_ZALBEFEN_2000.HDMI3].volume, status[(int)AudioSource_ZALBEFEN_2000.HDMI3].mute));
                }
            }
        }

        /// <summary>
        /// Writes a full RS232 projector configuration and one command protocol, then reconnects
        /// and compares every field.
        /// </summary>
        [Fact]
        public void ProjectorConfigurationAndProtocolSetAreReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var config = new Events<ProjectorConfiguration>();
                // Protocol events carry the command together with its protocol, so entries for
                // different commands can be told apart by the predicate passed to Next.
                var protocol = new Events<(ProjectorCommand command, ProjectorProtocol protocol)>();
                Action<JALRATRARemoteControl> subscribe = r =>
                {
                    r.ProjectorConfigurationGot += (s, c) => config.Add(c);
                    r.ProjectorProtocolGot += (s, c, p) => protocol.Add((c, p));
                };
                // An arbitrary byte sequence, only compared byte for byte after the round trip.
                byte[] codes = { 0x02, 0x50, 0x4F, 0x46, 0x03 };
                using (JALRATRARemoteControl remoteControl = standIn.Connect(subscribe))
                {
                    config.Next();
                    // Skips protocol entries until one for MuteOff arrives, before anything is
                    // written.
                    protocol.Next(p => p.command == ProjectorCommand.MuteOff);
                    Assert.True(remoteControl.SetProjectorConfiguration(new ProjectorConfiguration
                    {
                        controlType = ProjectorControlType.RS232,
                        modelName = "EB-2250U",
                        baudrate = 19200,
                        dataBits = ProjectorDataBits.Eight,
                        parityBit = ProjectorParityBit.Odd,
                        stopBits = ProjectorStopBits.Two,
                        sourceSelectForPC = ProjectorSourceSelectForInputMode.Source2,
                        sourceSelectForLaptop = ProjectorSourceSelectForInputMode.Source1,
                        sourceSelectForHDMI3 = ProjectorSourceSelectForInputMode.Source1,
                        sourceSelectForVGA1 = ProjectorSourceSelectForInputMode.NotApplied,
                        sourceSelectForVGA2 = ProjectorSourceSelectForInputMode.Source2,
                    }));
                    // 1.5 is exactly representable as a float, so the exact equality at the
                    // read-back cannot fail on rounding.
                    Assert.True(remoteControl.SetProjectorProtocol(ProjectorCommand.PowerOff, new ProjectorProtocol { codes = codes, sendRepeat = 3, sendInterval = 1.5f }));
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                using (standIn.Connect(subscribe))
                {
                    ProjectorConfiguration c = config.Next();
                    Assert.Equal((ProjectorControlType.RS232, "EB-2250U", 19200), (c.controlType, c.modelName, c.baudrate));
                    Assert.Equal((ProjectorDataBits.Eight, ProjectorParityBit.Odd, ProjectorStopBits.Two), (c.dataBits, c.parityBit, c.stopBits));
                    Assert.Equal(new[] { ProjectorSourceSelectForInputMode.Source2, ProjectorSourceSelectForInputMode.Source1, ProjectorSourceSelectForInputMode.Source1, ProjectorSourceSelectForInputMode.NotApplied, ProjectorSourceSelectForInputMode.Source2 },
                        new[] { c.sourceSelectForPC, c.sourceSelectForLaptop, c.sourceSelectForHDMI3, c.sourceSelectForVGA1, c.sourceSelectForVGA2 });
                    // Picks the PowerOff entry out of all reported protocols, since other
                    // commands' entries are recorded too.
                    ProjectorProtocol p = protocol.Next(x => x.command == ProjectorCommand.PowerOff).protocol;
                    Assert.Equal(codes, p.codes);
                    Assert.Equal((3, 1.5f), (p.sendRepeat, p.sendInterval));
                }
            }
        }

        /// <summary>
        /// Writes all eight screen and elevator timings and two enable flags, then reads them back.
        /// </summary>
        [Fact]
        public void ScreenElevatorTimingsSetAreReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var got = new Events<ScreenElevatorConfiguration>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.ScreenElevatorConfigurationGot += (s, c) => got.Add(c)))
                {
                    got.Next();
                    Assert.True(remoteControl.SetScreenElevatorConfiguration(new ScreenElevatorConfiguration
                    {
                        isScreenControlEnabledWhenProjectorOn = true,
                        isElevatorControlEnabledWhenProjectorOff = true,
                        screenStartDelayWhenProjectorOn = 3,
                        screenDownTimeWhenProjectorOn = 12,
                        elevatorStartDelayWhenProjectorOn = 5,
                        elevatorDownTimeWhenProjectorOn = 8,
                        screenStartDelayWhenProjectorOff = 2,
                        screenUpTimeWhenProjectorOff = 14,
                        elevatorStartDelayWhenProjectorOff = 6,
                        elevatorUpTimeWhenProjectorOff = 9,
                    }));
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                using (standIn.Connect(r => r.ScreenElevatorConfigurationGot += (s, c) => got.Add(c)))
                {
                    ScreenElevatorConfiguration c = got.Next();
                    Assert.Equal(new[] { 3, 12, 5, 8, 2, 14, 6, 9 }, new[] { c.screenStartDelayWhenProjectorOn, c.screenDownTimeWhenProjectorOn, c.elevatorStartDelayWhenProjectorOn, c.elevatorDownTimeWhenProjectorOn,
                        c.screenStartDelayWhenProjectorOff, c.screenUpTimeWhenProjectorOff, c.elevatorStartDelayWhenProjectorOff, c.elevatorUpTimeWhenProjectorOff });
                    // Only two of the four flags were set to true in the written object; the other
                    // two keep their default of false, so this checks each flag separately.
                    Assert.Equal((true, false, false, true), (c.isScreenControlEnabledWhenProjectorOn, c.isElevatorControlEnabledWhenProjectorOn, c.isScreenControlEnabledWhenProjectorOff, c.isElevatorControlEnabledWhenProjectorOff));
                }
            }
        }

        [Fact]
        public void NetworkConfigurationsTheDeviceReportsReachTheirEvents()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var mac = new Events<byte[]>();
                var ip = new Events<IPConfiguration>();
                var rms = new Events<IPConfigurationRMS>();
                using (standIn.Connect(r =>
                {
                    r.MACAddressGot += (s, m) => mac.Add(m);
                    r.IPConfigurationGot += (s, c) => ip.Add(c);
                    r.RMSIPConfigurationGot += (s, c) => rms.Add(c);
                }))
                {
                    Assert.Equal(new byte[] { 0x02, 0, 0, 0, 0, 0x01 }, mac.Next());
                    IPConfiguration c = ip.Next();
                    Assert.False(c.isDHCPEnabled);
                    Assert.Equal(new[] { new byte[] { 127, 0, 0, 1 }, new byte[] { 255, 0, 0, 0 }, new byte[] { 127, 0, 0, 1 } }, new[] { c.ipAddress, c.subnetMask, c.gateway });
                    Assert.Equal(standIn.Port, c.connectionPort);
                    IPConfigurationRMS r = rms.Next();
                    Assert.Equal((false, false), (r.isDHCPEnabled, r.isDNSAuto));
                    Assert.Equal(new[] { new byte[] { 192, 168, 0, 101 }, new byte[] { 255, 255, 255, 0 }, new byte[] { 192, 168, 0, 1 }, new byte[] { 8, 8, 8, 8 }, new byte[] { 8, 8, 4, 4 } },
                        new[] { r.ipAddress, r.subnetMask, r.gateway, r.preferredDNS, r.alternateDNS });
                    Assert.Equal(new byte[] { 0x02, 0, 0, 0, 0, 0x02 }, r.macAddress);
                }
            }
        }

        /// <summary>
        /// Changes one value in each settings group, then saves all configuration to a file. It
        /// sends the InitializeSetup test command, loads the file back and checks on a fresh
        /// connection that every change is present.
        /// </summary>
        [Fact]
        public void AllConfigurationSavedToAFileIsLoadedBackIntoTheDevice()
        {
            // A new GUID-named directory per run keeps parallel or repeated runs from sharing the
            // file; the finally block removes it.
            string file = Path.Combine(Path.GetTempPath(), "CalnoRixConfiguration_" + Guid.NewGuid().ToString("N"), "all.xml");
            try
            {
                using (var standIn = new ControllerStandIn(2))
                {
                    var status = new Events<ZALBEFENStatus>();
                    var general = new Events<GeneralConfiguration>();
                    var audio = new Events<AudioStatus[]>();
                    var projector = new Events<ProjectorConfiguration>();
                    var screen = new Events<ScreenElevatorConfiguration>();
                    Action<JALRATRARemoteControl> subscribe = r =>
                    {
                        r.StatusChanged += (s, z) => status.Add(z);
                        r.GeneralConfigurationGot += (s, c) => general.Add(c);
                        r.AudioStatusChanged += (s, a) => audio.Add((AudioStatus[])a.Clone());
                        r.ProjectorConfigurationGot += (s, c) => projector.Add(c);
                        r.ScreenElevatorConfigurationGot += (s, c) => screen.Add(c);
                    };
                    using (JALRATRARemoteControl remoteControl = standIn.Connect(subscribe))
                    {
                        // Each group below is read, changed in one field and written back whole,
                        // so its other fields keep their current values.
                        remoteControl.SetInputSelection(3);
                        GeneralConfiguration g = general.Next();
                        g.exitWaitingTime = 600;
                        remoteControl.SetGeneralConfiguration(g);
                        remoteControl.SetAudioVolume(2, 45);
                        ProjectorConfiguration p = projector.Next();
                        p.modelName = "Other Projector";
                        remoteControl.SetProjectorConfiguration(p);
                        ScreenElevatorConfiguration e = screen.Next();
                        e.screenDownTimeWhenProjectorOn = 40;
                        remoteControl.SetScreenElevatorConfiguration(e);
                        ControllerStandIn.AwaitTaken(remoteControl);
                    }
                    using (JALRATRARemoteControl remoteControl = standIn.Connect(subscribe))
                    {
                        screen.Next();
                        // Saving must succeed even though the GUID directory did not exist before
                        // this call.
                        Assert.True(remoteControl.SaveAllConfiguration(file));
                        // This path names the directory that now holds the saved file, so writing
                        // a file there is expected to fail and return false.
                        Assert.False(remoteControl.SaveAllConfiguration(Path.GetDirectoryName(file)));
                        // Sent between the save and the load; the final assertions then check the
                        // values after the load.
                        remoteControl.SendAppsTestCommand(JALRATRARemoteControl.AppsTestCommand.InitializeSetup);
                        ControllerStandIn.AwaitTaken(remoteControl);
                    }
                    using (JALRATRARemoteControl remoteControl = standIn.Connect(subscribe))
                    {
                        screen.Next();
                        // A nonexistent file must make the load return false.
                        Assert.False(remoteControl.LoadAllConfiguration(file + ".missing"));
                        Assert.True(remoteControl.LoadAllConfiguration(file));
                        ControllerStandIn.AwaitTaken(remoteControl);
                    }
                    // The subscribe lambda captures these local variables, not their values, so
                    // assigning new collectors sends the next connection's events into empty
                    // collectors and drops anything left from earlier connections.
                    status = new Events<ZALBEFENStatus>();
                    general = new Events<GeneralConfiguration>();
                    audio = new Events<AudioStatus[]>();
                    projector = new Events<ProjectorConfiguration>();
                    screen = new Events<ScreenElevatorConfiguration>();
                    using (standIn.Connect(subscribe))
                    {
                        // Each expected value traces to one write in the first connection: input
                        // 3, exit waiting time 600, volume 45 on source 2, the new model name and
                        // screen down time 40.
                        Assert.Equal(3, status.Next().inputSelection);
                        Assert.Equal(600, general.Next().exitWaitingTime);
                        Assert.Equal(45, audio.Next()[2].volume);
                        Assert.Equal("Other Projector", projector.Next().modelName);
                        Assert.Equal(40, screen.Next().screenDownTimeWhenProjectorOn);
                    }
                }
            }
            finally
            {
                // Deletes the directory and the saved file recursively, whether the test passed or
                // threw.
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        /// <summary>
        /// Sets the input and selects projector 1 before sending PowerOn, then checks on reconnect
        /// that the status reports input 2 and projector index 1.
        /// </summary>
        [Fact]
        public void InputAndProjectorSentAreInTheStatus()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var got = new Events<ZALBEFENStatus>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.StatusChanged += (s, z) => got.Add(z)))
                {
                    got.Next();
                    remoteControl.SetInputSelection(2);
                    remoteControl.SelectProjector(1);
                    remoteControl.ControlProjector(ProjectorCommand.PowerOn);
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                using (standIn.Connect(r => r.StatusChanged += (s, z) => got.Add(z)))
                {
                    ZALBEFENStatus status = got.Next();
                    // The PowerOn command is sent, but only the input and selected projector index
                    // are asserted.
                    Assert.Equal((2, 1), (status.inputSelection, status.indexSelectedProjector));
                }
            }
        }
    }
}
