/*
 * Round-trip tests for camera, PIP and streaming OSD settings against ControllerStandIn. Each test
 * changes values through JALRATRARemoteControl, then reads them back through the matching Got
 * event, which an Events<T> queue collects and Next takes in order. standIn.Connect receives a
 * callback that attaches the handler. The OSD test reads a configuration that arrives without any
 * query, so the handler has to be attached through that callback and not afterwards.
 */
using System.Windows.Media;
using Xunit;

namespace CalnoRix.Tests
{
    public class StreamingTests
    {
        [Fact]
        public void CameraConfigurationSetIsReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var got = new Events<CameraConfiguration>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.CameraConfigurationGot += (s, c) => got.Add(c)))
                {
                    remoteControl.SendCameraConfigurationQuery();
                    // The first answer holds the defaults from ControllerStandIn: protocol 0, 9600
                    // baud, port 0.
                    Assert.Equal(new CameraConfiguration { indexProtocol = 0, baudrate = 9600, indexPort = 0 }, got.Next());

                    remoteControl.SetCameraConfiguration(new CameraConfiguration { indexProtocol = 2, baudrate = 38400, indexPort = 1 });
                    remoteControl.SendCameraConfigurationQuery();
                    Assert.Equal(new CameraConfiguration { indexProtocol = 2, baudrate = 38400, indexPort = 1 }, got.Next());
                }
            }
        }

        [Fact]
        public void PIPConfigurationSetIsReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var got = new Events<PIPConfiguration>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.PIPConfigurationGot += (s, c) => got.Add(c)))
                {
                    remoteControl.SendPIPConfigurationQuery();
                    // The first reply is discarded; it only shows the link answers before anything
                    // is changed.
                    got.Next();

                    // Three overloads each change a different part: the border colour and
                    // thickness, one position's main view, and one size's dimensions plus that
                    // size's margin at one position.
                    remoteControl.SetPIPConfiguration(Color.FromRgb(0x12, 0x34, 0x56), 3);
                    remoteControl.SetPIPConfiguration((byte)PIPPosition.TopLeft, new PIPMainView { x = 100, y = 50, width = 1280, height = 720 });
                    remoteControl.SetPIPConfiguration((byte)PIPSize.Medium, 800, 450, (byte)PIPPosition.TopRight, 1000, 300);
                    remoteControl.SendPIPConfigurationQuery();

                    PIPConfiguration config = got.Next();
                    Assert.Equal((Color.FromRgb(0x12, 0x34, 0x56), (byte)3), (config.borderColor, config.borderThickness));
                    Assert.Equal(new PIPMainView { x = 100, y = 50, width = 1280, height = 720 }, config.mainView[(int)PIPPosition.TopLeft]);
                    // TopRight was never given a main view, so it keeps the 0,0 1920x1080 default,
                    // which shows that setting TopLeft touched only its own entry.
                    Assert.Equal(new PIPMainView { x = 0, y = 0, width = 1920, height = 1080 }, config.mainView[(int)PIPPosition.TopRight]);
                    Assert.Equal(new PIPWidthHeight { width = 800, height = 450 }, config.sizes[(int)PIPSize.Medium]);
                    // margins is indexed by size first, then position, so this is the
                    // Medium/TopRight margin set above.
                    Assert.Equal(new PIPMargin { x = 1000, y = 300 }, config.margins[(int)PIPSize.Medium][(int)PIPPosition.TopRight]);
                    // Large was not touched and keeps its 20,20 margin, which shows the margin was
                    // written only for Medium.
                    Assert.Equal(new PIPMargin { x = 20, y = 20 }, config.margins[(int)PIPSize.Large][(int)PIPPosition.TopRight]);
                }
            }
        }

        [Fact]
        public void StreamingOSDConfigurationSetIsReadBack()
        {
            using (var standIn = new ControllerStandIn(2))
            {
                var logo = new OSDImageConfiguration { isEnabled = false, leftMargin = 5, topMargin = 6, rightMargin = 7, bottomMargin = 8, horzPosition = 2, vertPosition = 2 };
                var title = new OSDImageConfiguration { isEnabled = true, leftMargin = 40, topMargin = 30, rightMargin = 20, bottomMargin = 200, horzPosition = 1, vertPosition = 0 };
                var got = new Events<StreamingOSDConfiguration>();
                using (JALRATRARemoteControl remoteControl = standIn.Connect(r => r.StreamingOSDConfigurationGot += (s, c) => got.Add(c)))
                {
                    // This configuration arrives once the connection is made, without a query.
                    StreamingOSDConfiguration config = got.Next();
                    config.isOSDEnabled = false;
                    config.logo = logo;
                    config.title = title;
                    Assert.True(remoteControl.SetStreamingOSDConfiguration(config));
                    // Waiting until the set is taken before disposing keeps the connection from
                    // closing before ControllerStandIn applies the change.
                    ControllerStandIn.AwaitTaken(remoteControl);
                }
                var readBack = new Events<StreamingOSDConfiguration>();
                // A second connection to the same ControllerStandIn checks that the settings
                // outlived the first connection, not just its cache.
                using (standIn.Connect(r => r.StreamingOSDConfigurationGot += (s, c) => readBack.Add(c)))
                {
                    StreamingOSDConfiguration config = readBack.Next();
                    Assert.False(config.isOSDEnabled);
                    Assert.Equal((logo, title), (config.logo, config.title));
                }
            }
        }
    }
}
