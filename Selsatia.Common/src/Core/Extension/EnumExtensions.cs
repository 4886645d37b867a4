using System;
using System.Linq;

namespace Selsatia.Common.Core.Extension
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Gives back defaultValue when the text is missing or names no member of T.
		/// </summary>
		public static T Parse<T>(T defaultValue, string text, bool ignoreCase) where T : struct
		{
			T value;
			if (string.IsNullOrEmpty(text) || !Enum.TryParse(text, ignoreCase, out value) || !Enum.IsDefined(typeof(T), value))
				return defaultValue;
			return value;
		}

		/// <summary>
		/// The text of the member's TAttribute (its ToString), or the member's name when it has none.
		/// </summary>
		public static string AsString<TAttribute>(this Enum value) where TAttribute : Attribute
		{
			var field = value.GetType().GetField(value.ToString());
			var attribute = field == null ? null : field.GetCustomAttributes(typeof(TAttribute), false).FirstOrDefault();
			return attribute == null ? value.ToString() : attribute.ToString();
		}
	}
}
