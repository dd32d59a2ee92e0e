/*
 * Helpers for the settings XML code: property names taken from lambdas become element names, and
 * list serializers with a chosen root element are cached.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace ZendaNo.IWBAdmin {
	class ConfigHelper {
		public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression) {
			// The lambda body must be a member access such as () => Speed; any other body makes
			// expBody null and the next line throws.
			var expBody = propertyExpression.Body as MemberExpression;
			return expBody.Member.Name;
		}

		private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

		/// A serializer with its own root is built once: each new one loads another assembly.
		public static XmlSerializer GetSerializer(Type type, string rootName) {
			lock (serializers) {
				string key = type.FullName + "/" + rootName;
				XmlSerializer slzr;
				if (!serializers.TryGetValue(key, out slzr)) {
					slzr = new XmlSerializer(type, new XmlRootAttribute(rootName));
					serializers[key] = slzr;
				}
				return slzr;
			}
		}
	}
}
