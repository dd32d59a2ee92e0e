/*
 * Holds one camera's speed and preset list, and reads and writes them as XML child elements named
 * after the properties. ReadXml clears the presets, fills Speed and Presets from matching
 * elements, then calls Validate, so loaded data ends with an in-range speed and a filtered preset
 * list. CopyFrom gives another instance its own copies of the presets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq.Expressions;
using System.Globalization;
 
namespace ZendaNo.IWBAdmin
{
	public class CameraInfo : IXmlSerializable {

		#region [=====   Constants   =====]
		public const int MinSpeed = 0;
		public const int MaxSpeed = 100;
		public const int DefSpeed = 50;

		/// <summary>
		/// Bounds both how many presets Validate keeps and the allowed Ids, 0 to 15.
		/// </summary>
		public const int MaxNumOfPresets = 16;
		#endregion

		#region [=====   Speed   =====]
		private int speed = DefSpeed;
		public int Speed {
			get { return speed; }
			set {
				speed = value;
			}
		}
		#endregion

		#region [=====   Presets   =====]
		private List<CameraPresetInfo> presets = new List<CameraPresetInfo>();
		public List<CameraPresetInfo> Presets {
			get { return presets; }
		}
		#endregion

		#region [=====   Functions   =====]
		
		public void LoadDefault() {
			this.Speed = DefSpeed;
			this.Presets.Clear();
		}

		public void Validate() {
			// Speed 150 or -1 becomes 50; 0 and 100 stay.
			if (Speed < MinSpeed || Speed > MaxSpeed) {
				Speed = DefSpeed;
			}
			if (Presets.Count > 0) {
				// The list is copied and rebuilt in its original order: the first preset per Id
				// wins, Ids must be 0 to 15, names must be non-empty, and at most 16 survive.
				// Example: Ids 3, 3, 20 keep only the first 3.
				List<CameraPresetInfo> temp = Presets.ToList();
				Presets.Clear();

				foreach (var preset in temp) {
					if (Presets.Count == MaxNumOfPresets) {
						break;
					}
					if (preset.Id >= 0 && preset.Id < MaxNumOfPresets && !Presets.Any(x => x.Id == preset.Id) && !string.IsNullOrEmpty(preset.Name)) {
						Presets.Add(preset);
					}
				}
			}
		}

		public void CopyFrom(CameraInfo info) {
			this.Speed = info.Speed;
			this.Presets.Clear();
			foreach (var preset in info.Presets) {
				// Cloned so that edits to this instance's presets do not reach those of info.
				Presets.Add(preset.Clone() as CameraPresetInfo);
			}
		}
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

			Presets.Clear();

			reader.Read();
			if (isEmptyElement) {
				/// LoadDefault
				LoadDefault();
				return;
			}
			// The Speed and Presets reads leave the reader past their element, hence continue
			// without Read. Any other node, unknown elements included, is stepped into one node at
			// a time until the end tag named like the root.
			while (reader.NodeType != XmlNodeType.None) {
				if (reader.IsStartElement()) {
					if (string.Equals(reader.Name, ConfigHelper.GetPropertyName(() => Speed), StringComparison.OrdinalIgnoreCase)) {
						/// Speed
						Speed = reader.ReadElementContentAsInt();
						continue;
					} else if (string.Equals(reader.Name, ConfigHelper.GetPropertyName(() => Presets), StringComparison.OrdinalIgnoreCase)) {
						/// Presets
						List<CameraPresetInfo> presets = null;
						try {
							XmlSerializer slzr = ConfigHelper.GetSerializer(this.Presets.GetType(), reader.Name);
							presets = slzr.Deserialize(reader) as List<CameraPresetInfo>;
						} catch (Exception) { }
						if (presets != null) {
							foreach (var preset in presets) {
								this.Presets.Add(preset);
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
			/// Speed
			writer.WriteElementString(ConfigHelper.GetPropertyName(() => Speed), Speed.ToString(CultureInfo.InvariantCulture));

			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add("", "");

			/// Presets
			XmlSerializer slzr = ConfigHelper.GetSerializer(this.Presets.GetType(), ConfigHelper.GetPropertyName(() => Presets));
			slzr.Serialize(writer, this.Presets, ns);
		}
		#endregion

		#endregion
	}
}
