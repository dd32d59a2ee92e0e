/*
 * Keeps the remote and system settings in static fields and stores them as one XML file in the
 * user's local application data folder. The instance properties only forward to those statics, so
 * XmlSerializer writes what it reads straight into them during Load. Save serializes whatever
 * values the statics hold.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace CalnoRix
{
    /// <summary>
    /// Settings of this program, kept as an XML file.
    /// </summary>
    public class Settings
    {
        public static RemoteSettings remoteSettings = new RemoteSettings();
        public static SystemSettings systemSettings = new SystemSettings();

        public static readonly string DefaultConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                       "JALRATRA Electronics", "CalnoRix", "CalnoRix.Settings.config");

        public RemoteSettings RemoteSettings
        {
            get { return remoteSettings; }
            set { remoteSettings = value; }
        }

        public SystemSettings SystemSettings
        {
            get { return systemSettings; }
            set { systemSettings = value; }
        }

        public void Load()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                using (StreamReader sr = new StreamReader(DefaultConfigPath))
                {
                    // The returned object is not needed, because setting its properties during
                    // deserialization already replaced the static settings.
                    serializer.Deserialize(sr);
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or invalid XML, falls back to defaults for
                // both groups.
                remoteSettings = new RemoteSettings();
                systemSettings = new SystemSettings();
            }
        }

        public void Save()
        {
            // Creates the folder on first save; the file is then overwritten as UTF-8.
            Directory.CreateDirectory(Path.GetDirectoryName(DefaultConfigPath));
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            using (StreamWriter sw = new StreamWriter(DefaultConfigPath, false, Encoding.UTF8))
            {
                serializer.Serialize(sw, this);
            }
        }
    }

    public class RemoteSettings
    {
        public string SerialPort = "";
        public string Baudrate = "";
        public string IPAddress = "127.0.0.1";
        public ushort Port = 5000;
    }

    public class SystemSettings
    {
        public string RecentFirmwareFile = "";
        public string RecentRMSMicomFile = "";
        public bool ViewAsASCII = false;
    }
}
