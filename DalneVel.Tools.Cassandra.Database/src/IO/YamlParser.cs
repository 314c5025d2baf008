/* 
 * YamlParser implements basic Yaml operations.
 */

using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

namespace DalneVel.Tools.Cassandra.Database.IO
{
  /// <summary>
  /// Maps the public instance properties of a type to flat "key: value" lines, each preceded by its
  /// description as a "#" comment, and reads such files back into a new instance.
  /// </summary>
  internal static class YamlParser
  {
    #region Serialization

    public static void Serialize<T>(T obj, string path)
    {
      // Writes the current values of obj.
      SerializeInner<T>(property => property.GetValue(obj), path);
    }

    /// <summary>
    /// For a missing file, the behaviour is ignored and defaults are written.
    /// </summary>
    public static void SerializeDefault<T>(string path, OverwriteBehaviour behaviour)
    {
      if (!File.Exists(path)) //base case: file does not exit
      {
        SerializeDefault<T>(path);
      }
      else
      {
        if (behaviour == OverwriteBehaviour.Skip) //nothing to do
          return;
        if (behaviour == OverwriteBehaviour.Overwrite) //delete and then serialize default
        {
          File.Delete(path);
          SerializeDefault<T>(path);
        }
        if (behaviour == OverwriteBehaviour.Append) //only add the entries that are not already existing (as may be in the case of updates)
        {
          // Deserialize fills absent keys from their defaults, so rewriting keeps existing values
          // and adds entries for new properties; an existing value that fails to parse throws
          // here.
          T obj = Deserialize<T>(path);
          Serialize<T>(obj ,path);
        }
      }
    }

    private static void SerializeDefault<T>(string path)
    {
      // Uses each property's DefaultValue attribute in place of a current value.
      SerializeInner<T>(property => property.GetAttributeValue<DefaultValueAttribute>(), path);
    }

    private static void SerializeInner<T>(Func<PropertyInfo, object> valueFunc, string path)
    {
      StringBuilder stringBuilder = new StringBuilder();

      PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
      foreach (PropertyInfo property in properties)
      {
        Type type = property.PropertyType;

        //get attributes
        object name = property.GetAttributeValue<DisplayNameAttribute>() ?? property.Name;
        string description = property.GetAttributeValue<DescriptionAttribute>()?.ToString();

        //get value
        object value = valueFunc(property) ?? type.GetDefaultValue();

        #region prettify formatting of the data type
        // Wraps strings in single quotes, e.g. localhost is written as 'localhost'.
        if (type == typeof(string))
          value = $"\'{ value }\'";
        // Invariant culture keeps '.' as the decimal separator on every locale.
        if (type == typeof(double))
          if (value is double v1)
            value = v1.ToString(CultureInfo.InvariantCulture);
        if (type == typeof(DateTime))
          if (value is DateTime v2)
            value = v2.ToString(Ext.DateTimeFormat, CultureInfo.InvariantCulture);
        if (type == typeof(string[]))
          if (value is string[] v3)
            value = v3.Stringify();
        // A null string array is written as an empty list.
        if (type == typeof(string[]) && value == null)
          value = "[]";
        #endregion

        //write data on a line
        if (!string.IsNullOrWhiteSpace(description))
          stringBuilder.AppendLine("# " + description);
        // Each entry is followed by a blank line; the final one is removed after the loop.
        stringBuilder.AppendLine($"{ name }: { value }");
        stringBuilder.AppendLine();
      }

      //remove the trailing blank line
      stringBuilder.RemoveLast(Environment.NewLine.Length);

      //safely write the file
      if (File.Exists(path))
        File.Delete(path);

      File.WriteAllText(path, stringBuilder.ToString());
    }
    #endregion

    #region Deserialization

    public static T Deserialize<T>(string path)
    {
      //make collection
      var lines = File.ReadAllLines(path)
        .Select(x => x.Trim());

      //read settings to property pairs
      Dictionary<string, string> dict = new Dictionary<string, string>();
      foreach (string line in lines)
      {
        // Lines are trimmed first, so indented comments and whitespace-only lines are skipped too.
        if (line.StartsWith("#") || string.IsNullOrWhiteSpace(line))
          continue;

        // Splits at the first colon only, so values may contain colons but keys cannot; a
        // non-blank, non-comment line with no colon makes Substring throw.
        int splitIndex = line.IndexOf(':');
        string key = line.Substring(0, splitIndex).TrimEnd();
        string value = line.Substring(splitIndex + 1).TrimStart();
        // A key appearing twice in the file throws from Dictionary.Add.
        dict.Add(key, value);
      }

      //asign values to properties
      T instance = Activator.CreateInstance<T>();

      PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
      foreach (PropertyInfo property in properties)
      {
        Type type = property.PropertyType;

        //get attributes
        object name = property.GetAttributeValue<DisplayNameAttribute>() ?? property.Name;
        // Falls back to the type's default when the property has no DefaultValue attribute.
        object defaultValue = property.GetAttributeValue<DefaultValueAttribute>() ?? type.GetDefaultValue();
        // The default is rendered as invariant-culture text, e.g. 9042 becomes "9042", and passed
        // with the key to the dictionary lookup.
        string stringRepr = Convert.ToString(defaultValue, CultureInfo.InvariantCulture);

        //get value
        string value = dict.TryGetValue(name.ToString(), stringRepr);

        try
        {
          object parsedValue = Ext.ParseObject(value, type);
          property.SetValue(instance, parsedValue);
        }
        catch
        {
          // Any parse or assignment failure is rethrown naming the key and the raw text.
          throw new Exception($"Parsing property value failed: { name } [{value}]");
        }
      }

      return instance;
    }
    #endregion
  }
}
