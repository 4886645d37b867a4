using System;

namespace dalnetix.Core.Extension
{
    public static class EnumExtension
    {
        /// <summary>
        /// The member the text names, or value when the text is missing or names none.
        /// </summary>
        public static T Parse<T>(this T value, string text) where T : struct
        {
            T result;
            if (string.IsNullOrEmpty(text) || !Enum.TryParse(text, out result) || !Enum.IsDefined(typeof(T), result))
                return value;
            return result;
        }
    }
}
