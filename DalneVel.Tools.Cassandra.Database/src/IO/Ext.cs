using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DalneVel.Tools.Cassandra.Database.IO
{
    /// <summary>
    /// Extension methods
    /// </summary>
    public static class Ext
    {
        /// <summary>
        /// Fixed day-first format shared by parsing and writing DateTime values; a value in any
        /// other layout makes ParseExact throw.
        /// </summary>
        public static string DateTimeFormat { get; } = "dd/MM/yyyy HH:mm:ss";

        /// <summary>Performs the specified action on each element of the <see cref="IEnumerable"/>.</summary>
        public static void ForEach(this IEnumerable input, Action<object> action)
        {
            if (input == null) throw new ArgumentNullException("input");

            // A null action is skipped, so the enumeration still runs with no effect per element.
            foreach (var i in input) action?.Invoke(i);
        }

        /// <summary>Performs the specified action on each element of the <see cref="IEnumerable{T}"/>.</summary>
        public static void ForEach<T>(this IEnumerable<T> input, Action<T> action)
        {
            if (input == null) throw new ArgumentNullException("input");

            // A null action is skipped, so the enumeration still runs with no effect per element.
            foreach (var i in input) action?.Invoke(i);
        }

        /// <summary>
        /// Returns an attribute for a specified property.
        /// </summary>
        /// <typeparam name="T">Type of the attribute.</typeparam>
        /// <param name="property">Property of iterest.</param>
        /// <returns>Value of the first constructor argument, NULL if no such attribute is present.</returns>
        public static object GetAttributeValue<T>(this PropertyInfo property) where T : Attribute
        {
            // Only the first matching attribute is read, and the match is on the exact type, so
            // derived attribute types are not found.
            var attributeData = property.CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(T));

            // Assumes the attribute has at least one constructor argument; one built with none
            // makes the index throw.
            return attributeData != null ? attributeData.ConstructorArguments[0].Value : null;
        }

        /// <summary>Returns the default value of specified type.</summary>
        /// <param name="type">Type of the value.</param>
        /// <returns>Value or NULL if there is no default value.</returns>
        public static object GetDefaultValue(this Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            // Value types get their zeroed instance, for example 0 for int and false for bool.
            if (type.IsValueType) return Activator.CreateInstance(type);

            return null;
        }

        /// <summary>Parses an object from the specified string.</summary>
        /// <param name="value">String to parse the object from.</param>
        /// <param name="type">Type of the object to parse to.</param>
        /// <returns>Parsed object.</returns>
        public static object ParseObject(string value, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            // The literal "{null}" stands for null for every target type and is checked before any
            // type-specific parsing.
            if (value == "{null}") return null;

            if (type.IsEnum)
                // Handle enum
                return Enum.Parse(type, value, true);

            if (type == typeof(Guid))
                // Handle guid
                return Guid.Parse(value);

            if (type == typeof(TimeSpan))
                // Handle time span
                return TimeSpan.Parse(value);

            if (type == typeof(DateTime))
                // Handle date time
                return DateTime.ParseExact(value, DateTimeFormat, CultureInfo.InvariantCulture);

            // A string wrapped in single quotes loses only the outer pair, so "'abc'" becomes
            // "abc"; an unquoted string falls through to Convert.ChangeType and comes back
            // unchanged.
            if (type == typeof(string) && value.StartsWith("'") && value.EndsWith("'"))
                // Handle string
                return value.Substring(1, value.Length - 2);

            // Reverses Stringify: the outer brackets are stripped and items split on ", ", so an
            // item that itself contains ", " is split apart.
            if (type == typeof(string[]))
                // Handle string array
                return value == "[]" ? new string[0] : value.Substring(1, value.Length - 2).Split(", ").Select(ParseObject<string>).ToArray();

            // Handle anything else
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses an object from the specified string.
        /// </summary>
        /// <typeparam name="T">Type to parse to.</typeparam>
        /// <param name="value">String to parse the object from.</param>
        /// <returns>Parsed object.</returns>
        public static T ParseObject<T>(string value)
        {
            return (T)ParseObject(value, typeof(T));
        }

        /// <summary>
        /// Stringifies the string array by concatinating the values as ['value1', 'value2'...'valueN'].
        /// If the array is empty or NULL a [] is returned.
        /// </summary>
        /// <param name="input">String array to string-ify.</param>
        /// <returns>String of concatinated local strings.</returns>
        public static string Stringify(this string[] input)
        {
            if (input.IsNullOrEmpty())
                return "[]";

            // Items are written unescaped, so an item holding a quote or ", " will not parse back
            // to the same array.
            return "['" + string.Join("', '", input) + "']";
        }

        /// <summary>
        /// Attempts to get a value from a dictionary using the specified key.
        /// If there is no value with the given key, the default value is returned.
        /// </summary>
        /// <typeparam name="K">Type of the key.</typeparam>
        /// <typeparam name="V">Type of the value.</typeparam>
        /// <param name="input">Dictionary to try.</param>
        /// <param name="key">Key to search for.</param>
        /// <param name="defaultValue">Default value if there is no value matching the key.</param>
        /// <returns>Value matching the key, or the given default if the key does not exist.</returns>
        public static V TryGetValue<K, V>(this IDictionary<K, V> input, K key, V defaultValue = default(V))
        {
            if (input == null) throw new ArgumentNullException("input");
            // A null key returns the default instead of letting the dictionary throw.
            if (key == null) return defaultValue;

            if (input.TryGetValue(key, out var value))
                return value;

            return defaultValue;
        }

        /// <summary>
        /// Determines if the IEnumerable is NULL or empty.
        /// </summary>
        /// <typeparam name="T">IEnumerable type.</typeparam>
        /// <param name="input">IEnumerable to check.</param>
        /// <returns>True if the IEnumerable is NULL or empty, otherwise false.</returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> input)
        {
            return input == null || !input.Any();
        }

        /// <summary>
        /// Splits the input by the given separator.
        /// </summary>
        /// <param name="input">Input to split.</param>
        /// <param name="separator">Splitter.</param>
        /// <returns>Array of splitted values.</returns>
        public static string[] Split(this string input, params string[] separator)
        {
            if (input == null) throw new ArgumentNullException("input");
            return input.Split(separator, StringSplitOptions.None);
        }

        /// <summary>Removes the last chars from string builder.</summary>
        /// <param name="input">Builder to work with.</param>
        /// <param name="count">Number of chars to remove from the end.</param>
        public static void RemoveLast(this StringBuilder input, int count)
        {
            if (input == null) throw new ArgumentNullException("input");
            // Zero or a negative count is rejected; a count larger than the length is clamped
            // below.
            if (count <= 0) throw new ArgumentException("count");

            var removeCount = Math.Min(input.Length, count);

            if (removeCount == 0) return;

            input.Remove(input.Length - removeCount, removeCount);
        }
    }
}
