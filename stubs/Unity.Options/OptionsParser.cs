// Stand-in for the options library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.Options
{
    /// <summary>
    /// Parses --name[=value]; arrays take comma lists, List options one value per use.
    /// </summary>
    public static class OptionsParser
    {
        public static bool Parse(object options, string[] args, out string error)
        {
            var fields = options.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .ToDictionary(f => OptionsFormatter.NameFor<object>(f.Name));
            error = null;
            for (int i = 0; i < args.Length; i++)
            {
                var parts = args[i].Split('=', 2);
                if (!fields.TryGetValue(parts[0], out var field))
                {
                    error = "Unknown option " + parts[0];
                    return false;
                }

                var value = parts.Length > 1 ? parts[1] : null;
                if (value == null && field.FieldType != typeof(bool))
                {
                    if (++i == args.Length)
                    {
                        error = "Missing value for " + parts[0];
                        return false;
                    }
                    value = args[i];
                }

                try
                {
                    field.SetValue(options, Convert(field.FieldType, value, field.GetValue(options)));
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    error = $"Invalid value '{value}' for {parts[0]}";
                    return false;
                }
            }
            return true;
        }

        static object Convert(Type type, string value, object current)
        {
            if (type == typeof(bool))
                return value == null || bool.Parse(value);
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            if (type == typeof(List<string>))
                return ((List<string>)current ?? new List<string>()).Append(value).ToList();
            var values = value.Split(',', StringSplitOptions.RemoveEmptyEntries);
            var element = type.GetElementType();
            var old = (Array)current ?? Array.CreateInstance(element, 0);
            var result = Array.CreateInstance(element, old.Length + values.Length);
            old.CopyTo(result, 0);
            for (int i = 0; i < values.Length; i++)
                result.SetValue(element.IsEnum ? Enum.Parse(element, values[i], true) : values[i], old.Length + i);
            return result;
        }

        public static void DisplayHelp(Assembly assembly)
        {
            Console.WriteLine("Options:");
            foreach (var type in assembly.GetTypes().Where(t => t.Name.EndsWith("Options") && t.GetFields().Length > 0))
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    Console.WriteLine("  " + OptionsFormatter.NameFor<object>(field.Name) + (field.FieldType == typeof(bool) ? "" : "=<" + field.FieldType.Name + ">"));
            }
        }
    }
}
