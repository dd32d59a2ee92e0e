using System;
using System.Linq.Expressions;

namespace ZendaNo.IWBAdmin {
	class ConfigHelper {
		public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression) {
			var expBody = propertyExpression.Body as MemberExpression;
			return expBody.Member.Name;
		}
	}
}
