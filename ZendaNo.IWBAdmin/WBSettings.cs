/*
 * Stores one on/off flag, IsEnabled, in its own XML config file, with the same load and save
 * pattern as the camera settings: LoadSettingsFrom falls back to defaults on any error, and
 * SaveSettingsAs creates the folder and overwrites the file. The flag is written as an IsEnabled
 * child element and read back by ReadXml, which ignores other elements.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Linq.Expressions;
using System.Globalization;

namespace ZendaNo.IWBAdmin
{
	public sealed class WBSettings : IXmlSerializable {
		#region [=====   IsEnabled   =====]
		/// <summary>
		/// Defaults to false both on a new instance and after LoadDefault.
		/// </summary>
		public bool IsEnabled { get; set; }
		#endregion

		#region [=====   Functions   =====]
		
		public void LoadDefault() {
			IsEnabled = false;
		}
		#endregion

		#region [=====   Save & Load   =====]

		#region ** Path and name of the config file **
		public static readonly string DefaultConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
																		, @"JALRATRA Electronics\ZendaNo Plus\Settings\Admin.IWBSettings.config"
																		);
		#endregion

		#region ** Load **
		public static WBSettings LoadSettings(bool defaultIfFail = true) {
			return LoadSettingsFrom(DefaultConfigPath, defaultIfFail);
		}

		public static WBSettings LoadSettingsFrom(string path, bool defaultIfFail = true) {
			WBSettings settings = null;
			try {
				XmlSerializer slzr = new XmlSerializer(typeof(WBSettings));
				using (StreamReader sr = new StreamReader(path)) {
					settings = (WBSettings)slzr.Deserialize(sr);
				}
			} catch (Exception) {
				// A missing or unreadable file gives an instance with IsEnabled false, or null
				// when defaultIfFail is false.
				if (settings == null && defaultIfFail) {
					settings = new WBSettings();
				}
				if (settings != null) {
					settings.LoadDefault();
				}
				return settings;
			}
			return settings;
		}
		#endregion

		#region ** Save **
		public void SaveSettings() {
			SaveSettingsAs(DefaultConfigPath);
		}

		public void SaveSettingsAs(string path) {
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			XmlSerializer slzr = new XmlSerializer(typeof(WBSettings));
			using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8)) {
				slzr.Serialize(sw, this);
				sw.Close();
			}
		}
		#endregion

		#endregion

		#region [=====   Xml Serializer   =====]

		#region ** GetSchema **
		XmlSchema IXmlSerializable.GetSchema() {
			return null;
		}
		#endregion

		#region ** ReadXml **
		void IXmlSerializable.ReadXml(XmlReader reader) {
			string rootName = reader.Name;
			bool isEmptyElement = reader.IsEmptyElement;

			reader.Read();
			if (isEmptyElement) {
				/// LoadDefault
				LoadDefault();
				return;
			}
			// Unknown elements are stepped through node by node until the end tag named like the
			// root.
			while (reader.NodeType != XmlNodeType.None) {
				if (reader.IsStartElement()) {
					if (string.Equals(reader.Name, ConfigHelper.GetPropertyName(() => IsEnabled), StringComparison.OrdinalIgnoreCase)) {
						/// IsEnabled
						string strValue = reader.ReadElementContentAsString();
						bool bValue;
						// bool.TryParse accepts True or False in any case, with surrounding white
						// space; other text such as 1 or yes leaves IsEnabled unchanged. The
						// reader has already moved past the element, so continue skips Read.
						if (!bool.TryParse(strValue, out bValue))
							continue;
						IsEnabled = bValue;
						continue;
					}
				} else if (string.Equals(reader.Name, rootName, StringComparison.OrdinalIgnoreCase)) {
					reader.ReadEndElement();
					break;
				}
				reader.Read();
			}
		}
		#endregion

		#region ** WriteXml **
		/// <summary>
		/// Writes True or False, which the TryParse in ReadXml reads back.
		/// </summary>
		void IXmlSerializable.WriteXml(XmlWriter writer) {
			/// IsEnabled
			writer.WriteElementString(ConfigHelper.GetPropertyName(() => IsEnabled), IsEnabled.ToString(CultureInfo.InvariantCulture));
		}
		#endregion

		#endregion
	}
}
