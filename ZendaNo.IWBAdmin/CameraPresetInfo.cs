/*
 * One camera preset, a name and a numeric Id, read from and written to XML child elements named
 * after the properties, and copyable through Clone.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq.Expressions;
using System.Globalization;
 
namespace ZendaNo.IWBAdmin
{
	public class CameraPresetInfo : IXmlSerializable, ICloneable
	{
		#region [=====   Name   =====]
		/// <summary>
		/// Name defaults to "Name" and Id to 0; an empty element in ReadXml leaves both at these
		/// values.
		/// </summary>
		private string name = "Name";
		public string Name {
			get { return name; }
			set { name = value; }
		}
		#endregion

		#region [=====   Id   =====]
		public int Id { get; set; }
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
				return;
			}
			// Child elements are matched case-insensitively and nothing here checks ranges;
			// CameraInfo.Validate later drops presets with bad Ids or empty names.
			while (reader.NodeType != XmlNodeType.None) {
				if (reader.IsStartElement()) {
					if (string.Equals(reader.Name, ConfigHelper.GetPropertyName(() => Name), StringComparison.OrdinalIgnoreCase)) {
						/// Name
						Name = reader.ReadElementContentAsString();
						continue;
					} else if (string.Equals(reader.Name, ConfigHelper.GetPropertyName(() => Id), StringComparison.OrdinalIgnoreCase)) {
						/// Id
						Id = reader.ReadElementContentAsInt();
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
		void IXmlSerializable.WriteXml(XmlWriter writer) {
			/// Name
			writer.WriteElementString(ConfigHelper.GetPropertyName(() => Name), Name);
			/// Id
			writer.WriteElementString(ConfigHelper.GetPropertyName(() => Id), Id.ToString(CultureInfo.InvariantCulture));
		}
		#endregion
		#endregion

		#region ** ICloneable **
		public object Clone() {
			// A memberwise copy is independent here, since the fields are only a string and an
			// int.
			return this.MemberwiseClone();
		}

		#endregion
	}
}
