using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LanleLia.Save
{
	// The player's progress and options as typed key/value entries. SaveManager writes Serialize()
	// to the save file and hands the file's text back through serializedInput and Deserialize().
	// Text form: one entry per line, "<type>|<key>|<value>", type b, i, l, f or s; '\', '|' and
	// line ends in keys and strings are escaped as \\, \p, \n and \r.
	public static class SaveMap
	{
		public static string serializedInput;
		
		private static Dictionary<string, object> entries = new Dictionary<string, object>();
		
		public static void DeleteAll()
		{
			entries.Clear();
		}
		
		public static bool GetBool(string key)
		{
			return Get(key, false, false);
		}
		
		public static bool GetBool(string key, bool defaultValue)
		{
			return Get(key, defaultValue, true);
		}
		
		public static int GetInt(string key)
		{
			return Get(key, 0, false);
		}
		
		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, defaultValue, true);
		}
		
		public static float GetFloat(string key, float defaultValue)
		{
			return Get(key, defaultValue, true);
		}
		
		public static string GetString(string key, string defaultValue)
		{
			return Get(key, defaultValue, true);
		}
		
		public static void SetBool(string key, bool value)
		{
			entries[key] = value;
		}
		
		public static void SetInt(string key, int value)
		{
			entries[key] = value;
		}
		
		public static void SetFloat(string key, float value)
		{
			entries[key] = value;
		}
		
		public static void SetString(string key, string value)
		{
			entries[key] = value ?? "";
		}
		
		public static void SetLong(string key, long value)
		{
			entries[key] = value;
		}
		
		public static string Serialize()
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<string, object> entry in entries)
			{
				string type;
				string value;
				if (entry.Value is bool)
				{
					type = "b";
					value = (bool)entry.Value ? "true" : "false";
				}
				else if (entry.Value is int)
				{
					type = "i";
					value = ((int)entry.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (entry.Value is long)
				{
					type = "l";
					value = ((long)entry.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (entry.Value is float)
				{
					type = "f";
					value = ((float)entry.Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					type = "s";
					value = Escape((string)entry.Value);
				}
				if (builder.Length > 0)
					builder.Append('\n');
				builder.Append(type).Append('|').Append(Escape(entry.Key)).Append('|').Append(value);
			}
			return builder.ToString();
		}
		
		public static void Deserialize()
		{
			entries.Clear();
			if (string.IsNullOrEmpty(serializedInput))
				return;
			foreach (string rawLine in serializedInput.Split('\n'))
			{
				string[] parts = rawLine.TrimEnd('\r').Split('|');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]);
				string value = parts[2];
				int intValue;
				long longValue;
				float floatValue;
				// A line that does not read back (a damaged file) is left out.
				if (parts[0] == "b")
					entries[key] = value == "true";
				else if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
					entries[key] = intValue;
				else if (parts[0] == "l" && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
					entries[key] = longValue;
				else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
					entries[key] = floatValue;
				else if (parts[0] == "s")
					entries[key] = Unescape(value);
			}
		}
		
		// A key that is missing reads as the default, which is stored only when the caller gave one.
		// An entry of another type is converted when it can be, else it reads as the default.
		private static T Get<T>(string key, T defaultValue, bool storeDefault)
		{
			object value;
			if (!entries.TryGetValue(key, out value))
			{
				if (storeDefault)
					entries[key] = defaultValue;
				return defaultValue;
			}
			if (value is T)
				return (T)value;
			try
			{
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}
		
		private static string Escape(string text)
		{
			return (text ?? "").Replace("\\", "\\\\").Replace("|", "\\p").Replace("\n", "\\n").Replace("\r", "\\r");
		}
		
		private static string Unescape(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length)
				{
					i++;
					switch (text[i])
					{
						case 'p': c = '|'; break;
						case 'n': c = '\n'; break;
						case 'r': c = '\r'; break;
						default: c = text[i]; break;
					}
				}
				builder.Append(c);
			}
			return builder.ToString();
		}
	}
}
