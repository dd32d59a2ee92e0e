/*
 * Checks that WBSettings and CameraSettings come back unchanged after a save and load, that a
 * missing or malformed file falls back to defaults (or to null when asked), and that
 * CameraInfo.Validate and CopyFrom keep the speed and preset rules. Every file goes under a folder
 * unique to the test class instance. xUnit builds a new instance for each test and calls Dispose
 * after it, so no two tests share a file.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZendaNo.IWBAdmin;

namespace CalnoRix.Tests
{
    public class IWBAdminSettingsTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "CalnoRixTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Tests that only call Validate or CopyFrom never create the folder, and
            // Directory.Delete would throw on a missing one.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        string PathOf(string name) => Path.Combine(folder, name);

        [Fact]
        public void WBSettingsSavedAndLoadedBack()
        {
            // No directory is created first, so this passes only if SaveSettingsAs makes the
            // folder and its sub folder.
            string path = PathOf("sub/Admin.IWBSettings.config");
            new WBSettings { IsEnabled = true }.SaveSettingsAs(path);

            Assert.True(WBSettings.LoadSettingsFrom(path).IsEnabled);
        }

        [Fact]
        public void WBSettingsMissingOrBrokenFileGivesDefaultsOrNothing()
        {
            Directory.CreateDirectory(folder);
            string broken = PathOf("broken.config");
            // The elements are left open, so the XML cannot be parsed.
            File.WriteAllText(broken, "<WBSettings><IsEnabled>true");

            Assert.False(WBSettings.LoadSettingsFrom(PathOf("missing.config")).IsEnabled);
            Assert.False(WBSettings.LoadSettingsFrom(broken).IsEnabled);
            // With the second argument false, a broken file gives null instead of defaults.
            Assert.Null(WBSettings.LoadSettingsFrom(broken, false));
        }

        [Fact]
        public void CameraSettingsSavedAndLoadedBack()
        {
            string path = PathOf("Admin.CameraSettings.config");
            var settings = new CameraSettings();
            settings.Camera1.Speed = 20;
            settings.Camera1.Presets.Add(new CameraPresetInfo { Id = 3, Name = "Desk" });
            settings.Camera2.Speed = 80;
            // Two presets, starting at id 0, check that the loaded list keeps the saved order.
            settings.Camera2.Presets.Add(new CameraPresetInfo { Id = 0, Name = "Board" });
            settings.Camera2.Presets.Add(new CameraPresetInfo { Id = 15, Name = "Door" });
            settings.SaveSettingsAs(path);

            var loaded = CameraSettings.LoadSettingsFrom(path);

            Assert.Equal(20, loaded.Camera1.Speed);
            // Presets are turned into "id:name" strings so one assertion compares the whole
            // ordered list.
            Assert.Equal(new[] { "3:Desk" }, loaded.Camera1.Presets.Select(p => p.Id + ":" + p.Name));
            Assert.Equal(80, loaded.Camera2.Speed);
            Assert.Equal(new[] { "0:Board", "15:Door" }, loaded.Camera2.Presets.Select(p => p.Id + ":" + p.Name));
        }

        [Fact]
        public void CameraSettingsBrokenFileGivesDefaults()
        {
            Directory.CreateDirectory(folder);
            string path = PathOf("broken.config");
            // Besides being cut off, the speed is not a number; nothing of the file is kept, so
            // both cameras come back as defaults.
            File.WriteAllText(path, "<CameraSettings><CameraInfos><CameraInfo><Speed>fast</Speed>");

            var loaded = CameraSettings.LoadSettingsFrom(path);

            Assert.Equal(CameraInfo.DefSpeed, loaded.Camera1.Speed);
            Assert.Empty(loaded.Camera2.Presets);
        }

        [Theory]
        [InlineData("<CameraSettings><Other /></CameraSettings>")]
        [InlineData("<CameraSettings><CameraInfos><CameraInfo><Speed>20</Speed></CameraInfo></CameraInfos></CameraSettings>")]
        public void CameraSettingsFileWithFewerCamerasStillHasTwo(string xml)
        {
            Directory.CreateDirectory(folder);
            string path = PathOf("short.config");
            File.WriteAllText(path, xml);

            var loaded = CameraSettings.LoadSettingsFrom(path);

            // Both inputs hold fewer than two CameraInfo elements (none, then one), yet Camera2
            // must exist with the default speed.
            Assert.Equal(CameraInfo.DefSpeed, loaded.Camera2.Speed);
        }

        [Theory]
        [InlineData(CameraInfo.MinSpeed - 1, CameraInfo.DefSpeed)]
        [InlineData(CameraInfo.MaxSpeed + 1, CameraInfo.DefSpeed)]
        [InlineData(CameraInfo.MaxSpeed, CameraInfo.MaxSpeed)]
        public void ValidateResetsSpeedOutOfRange(int speed, int expected)
        {
            // Trace: MinSpeed - 1 and MaxSpeed + 1 both become DefSpeed, while MaxSpeed stays, so
            // the upper bound is inclusive.
            var info = new CameraInfo { Speed = speed };
            info.Validate();
            Assert.Equal(expected, info.Speed);
        }

        [Fact]
        public void ValidateDropsDuplicateOutOfRangeAndUnnamedPresets()
        {
            var info = new CameraInfo();
            info.Presets.Add(new CameraPresetInfo { Id = 1, Name = "A" });
            info.Presets.Add(new CameraPresetInfo { Id = 1, Name = "Twice" });
            info.Presets.Add(new CameraPresetInfo { Id = -1, Name = "Below" });
            info.Presets.Add(new CameraPresetInfo { Id = CameraInfo.MaxNumOfPresets, Name = "Above" });
            info.Presets.Add(new CameraPresetInfo { Id = 2, Name = "" });
            info.Presets.Add(new CameraPresetInfo { Id = 4, Name = "B" });

            // Trace: the second id 1 is a duplicate, -1 and MaxNumOfPresets fall outside 0 to
            // MaxNumOfPresets - 1, and id 2 has an empty name, so only the first id 1 and id 4
            // remain, in their order.
            info.Validate();

            Assert.Equal(new[] { "1:A", "4:B" }, info.Presets.Select(p => p.Id + ":" + p.Name));
        }

        [Fact]
        public void CopyFromClonesPresets()
        {
            var source = new CameraInfo { Speed = 30 };
            source.Presets.Add(new CameraPresetInfo { Id = 5, Name = "Front" });
            var copy = new CameraInfo();

            copy.CopyFrom(source);
            // Renaming the source preset after the copy must not reach the copy, so CopyFrom has
            // to create new preset objects rather than share the source's.
            source.Presets[0].Name = "Changed";

            Assert.Equal(30, copy.Speed);
            Assert.Equal("Front", copy.Presets.Single().Name);
        }
    }
}
