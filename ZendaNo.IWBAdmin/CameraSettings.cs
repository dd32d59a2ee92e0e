/*
 * Keeps settings for two cameras, exposed as Camera1 and Camera2, and stores them in one XML
 * config file. LoadSettingsFrom deserializes the whole object, which runs ReadXml: the list is
 * read back from a CameraInfos element, each CameraInfo validates itself, and Validate then makes
 * sure at least two entries exist. SaveSettingsAs writes the list the same way, so a saved file
 * reads back into the same shape.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Linq.Expressions;

namespace ZendaNo.IWBAdmin
{
	public sealed class CameraSettings : IXmlSerializable {

		#region [=====   Camera Info   =====]
		/// <summary>
		/// Starts with two entries, so Camera1 and Camera2 can index 0 and 1 on a fresh instance.
		/// </summary>
		private List<CameraInfo> cameraInfos = new List<CameraInfo>() { new CameraInfo(), new CameraInfo() };

		private List<CameraInfo> CameraInfos {
			get { return cameraInfos; }
		}

		public CameraInfo Camera1 {
			get { return cameraInfos[0]; }
		}

		public CameraInfo Camera2 {
			get { return cameraInfos[1]; }
		}

		#endregion

		#region [=====   Functions   =====]
		
		/// <summary>
		/// Replaces entries with new objects rather than resetting them, so CameraInfo references
		/// taken earlier from Camera1 or Camera2 no longer belong to these settings.
		/// </summary>
		public void LoadDefault() {
			for (int i = 0; i < cameraInfos.Count; ++i) {
				cameraInfos[i] = new CameraInfo();
			}
		}

		public void Validate() {
			for (int i = 0; i < cameraInfos.Count; ++i) {
				CameraInfo info = cameraInfos[i];
				// A null entry is replaced; entries beyond the second are kept as they are.
				if (info == null) {
					cameraInfos[i] = new CameraInfo();
				} else {
					info.Validate();
				}
			}
			/// Camera1 and Camera2 are always there
			while (cameraInfos.Count < 2) {
				cameraInfos.Add(new CameraInfo());
			}
		}
		#endregion

		#region [=====   Save & Load   =====]

		#region ** Path and name of the config file **
		public static readonly string DefaultConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
																		, @"JALRATRA Electronics\ZendaNo Plus\Settings\Admin.CameraSettings.config"
																		);
		#endregion

		#region ** Load **
		public static CameraSettings LoadSettings(bool defaultIfFail = true) {
			return LoadSettingsFrom(DefaultConfigPath, defaultIfFail);
		}

		public static CameraSettings LoadSettingsFrom(string path, bool defaultIfFail = true) {
			CameraSettings settings = null;
			try {
				XmlSerializer slzr = new XmlSerializer(typeof(CameraSettings));
				using (StreamReader sr = new StreamReader(path)) {
					settings = (CameraSettings)slzr.Deserialize(sr);
				}
			} catch (Exception) {
				// Any failure to open or parse the file gives a fresh default instance, or null
				// when defaultIfFail is false; no exception reaches the caller.
				if (settings == null && defaultIfFail) {
					settings = new CameraSettings();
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
			// Creates the folder on first save; the file is then overwritten and written as UTF-8.
			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			XmlSerializer slzr = new XmlSerializer(typeof(CameraSettings));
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
			// Cleared only after the empty-element check, so an empty root keeps its two default
			// cameras through LoadDefault.
			CameraInfos.Clear();
			while (reader.NodeType != XmlNodeType.None) {
				if (reader.IsStartElement()) {
					if (string.Equals(reader.Name, ConfigHelper.GetPropertyName(() => CameraInfos), StringComparison.OrdinalIgnoreCase)) {
						/// CameraInfos
						List<CameraInfo> infos = null;
						try {
							XmlSerializer slzr = ConfigHelper.GetSerializer(CameraInfos.GetType(), reader.Name);
							infos = slzr.Deserialize(reader) as List<CameraInfo>;
						} catch (Exception) { }
						if (infos != null) {
							foreach (var info in infos) {
								CameraInfos.Add(info);
							}
						}
						continue;
					}
				} else if (string.Equals(reader.Name, rootName, StringComparison.OrdinalIgnoreCase)) {
					reader.ReadEndElement();
					break;
				}
				reader.Read();
			}
			Validate();
		}
		#endregion

		#region ** WriteXml **
		void IXmlSerializable.WriteXml(XmlWriter writer) {
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add("", "");

			/// CameraInfos
			XmlSerializer slzr = ConfigHelper.GetSerializer(CameraInfos.GetType(), ConfigHelper.GetPropertyName(() => CameraInfos));
			slzr.Serialize(writer, CameraInfos, ns);
		}
		#endregion

		#endregion
	}
}
