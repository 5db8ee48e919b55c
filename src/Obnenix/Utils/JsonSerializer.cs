using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Obnenix.Utils
{
	/// <summary>
	/// JSON text to and from plain data. Decode gives a JSON object as a Hashtable, an array as an ArrayList,
	/// integers as int (long when too big for int), other numbers as double, strings, bools and null; a typed T gets
	/// its public fields filled by name. Bad or empty input gives null. Encode writes dictionaries as objects, lists
	/// as arrays and any other object by its public fields in declaration order; numbers culture-invariant.
	/// </summary>
	public static class JsonSerializer
	{
		/// <summary>
		/// Decoded tables hash their string keys the same way in every run (.NET randomizes string hashes per
		/// process), so walking a reply's Keys gives the same order every time; for keys "0", "1", "2"... that
		/// order is ascending. A Hashtable walks its buckets from the top and puts a hash h in bucket h % size; a
		/// number n hashes to NUMBER_BASE - n, and NUMBER_BASE + 1 is a multiple of every size a table of up to 141
		/// keys takes (3, 7, 17, 37, 89, 197), so n lands in bucket size - 1 - n.
		/// </summary>
		sealed class StableKeys : IEqualityComparer
		{
			const int NUMBER_BASE = 3 * 7 * 17 * 37 * 89 * 197 - 1;
			public static readonly StableKeys Instance = new StableKeys();
			public new bool Equals(object _a, object _b) { return object.Equals(_a, _b); }
			public int GetHashCode(object _o)
			{
				string s = _o as string;
				if (s == null)
				{
					return _o.GetHashCode();
				}
				int n;
				if (int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out n))
				{
					return NUMBER_BASE - n;
				}
				int h = 0;
				foreach (char c in s)
				{
					h = unchecked(h * 31 - c);
				}
				return h;
			}
		}

		const int MAX_DEPTH = 256;

		public static string Encode(object _obj)
		{
			StringBuilder sb = new StringBuilder();
			WriteValue(sb, _obj, 0);
			return sb.ToString();
		}

		public static T Decode<T>(string _json) where T : class, new()
		{
			if (string.IsNullOrEmpty(_json) || _json.Trim().Length == 0)
			{
				return null;
			}
			try
			{
				object value;
				JsonDocumentOptions options = new JsonDocumentOptions();
				options.MaxDepth = MAX_DEPTH;
				using (JsonDocument doc = JsonDocument.Parse(_json, options))
				{
					value = ReadElement(doc.RootElement);
				}
				if (value == null)
				{
					return null;
				}
				return ConvertTo(value, typeof(T)) as T;
			}
			catch (Exception)
			{
				return null;
			}
		}

		//
		// decode
		//
		static object ReadElement(JsonElement _e)
		{
			switch (_e.ValueKind)
			{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable(StableKeys.Instance);
				foreach (JsonProperty p in _e.EnumerateObject())
				{
					table[p.Name] = ReadElement(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in _e.EnumerateArray())
				{
					list.Add(ReadElement(item));
				}
				return list;
			case JsonValueKind.String:
				return _e.GetString();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			case JsonValueKind.Number:
				string raw = _e.GetRawText();
				if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
				{
					int i;
					if (_e.TryGetInt32(out i))
					{
						return i;
					}
					long l;
					if (_e.TryGetInt64(out l))
					{
						return l;
					}
				}
				return _e.GetDouble();
			default:
				return null;
			}
		}

		// Converts decoded data (Hashtable, ArrayList, string, bool, int, long, double) to the given type.
		// Throws when it cannot.
		static object ConvertTo(object _value, Type _type)
		{
			if (_value == null)
			{
				if (_type.IsValueType)
				{
					throw new InvalidCastException("null for " + _type);
				}
				return null;
			}
			if (_type == typeof(object) || _type.IsInstanceOfType(_value))
			{
				return _value;
			}
			if (_type == typeof(string))
			{
				if (_value is bool)
				{
					return (bool)_value ? "true" : "false";
				}
				return Convert.ToString(_value, CultureInfo.InvariantCulture);
			}
			if (_type.IsPrimitive)
			{
				return Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
			}
			if (_type == typeof(Hashtable))
			{
				// an array where a table is wanted: keyed "0", "1", ...
				ArrayList arr = _value as ArrayList;
				if (arr != null)
				{
					Hashtable t = new Hashtable();
					for (int i = 0; i < arr.Count; i++)
					{
						t[i.ToString(CultureInfo.InvariantCulture)] = arr[i];
					}
					return t;
				}
				throw new InvalidCastException("no table");
			}
			Hashtable fields = _value as Hashtable;
			if (fields == null || _type.IsAbstract || _type.IsInterface)
			{
				throw new InvalidCastException("cannot make " + _type + " of " + _value.GetType());
			}
			object obj = Activator.CreateInstance(_type, true);
			foreach (FieldInfo f in _type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsInitOnly || f.IsLiteral || !fields.ContainsKey(f.Name))
				{
					continue;
				}
				try
				{
					f.SetValue(obj, ConvertTo(fields[f.Name], f.FieldType));
				}
				catch (Exception)
				{
					// a field that does not fit keeps its default
				}
			}
			return obj;
		}

		//
		// encode
		//
		static void WriteValue(StringBuilder _sb, object _value, int _depth)
		{
			if (_depth > MAX_DEPTH)
			{
				throw new InvalidOperationException("JsonSerializer.Encode: nested too deep (a cycle?)");
			}
			if (_value == null)
			{
				_sb.Append("null");
				return;
			}
			string str = _value as string;
			if (str != null)
			{
				WriteString(_sb, str);
				return;
			}
			if (_value is bool)
			{
				_sb.Append((bool)_value ? "true" : "false");
				return;
			}
			if (_value is float || _value is double)
			{
				double d = Convert.ToDouble(_value, CultureInfo.InvariantCulture);
				if (double.IsNaN(d) || double.IsInfinity(d))
				{
					_sb.Append("null");
				}
				else if (_value is float)
				{
					_sb.Append(((float)_value).ToString("R", CultureInfo.InvariantCulture));
				}
				else
				{
					_sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
				}
				return;
			}
			if (_value.GetType().IsPrimitive)
			{
				_sb.Append(Convert.ToString(_value, CultureInfo.InvariantCulture));
				return;
			}
			// a dictionary as an object of its keys, any other list as an array
			IEnumerable list = _value as IEnumerable;
			if (list != null)
			{
				IDictionary dict = _value as IDictionary;
				_sb.Append(dict != null ? '{' : '[');
				bool first = true;
				foreach (object item in dict != null ? dict.Keys : list)
				{
					if (!first) _sb.Append(',');
					first = false;
					if (dict != null)
					{
						WriteString(_sb, Convert.ToString(item, CultureInfo.InvariantCulture));
						_sb.Append(':');
					}
					WriteValue(_sb, dict != null ? dict[item] : item, _depth + 1);
				}
				_sb.Append(dict != null ? '}' : ']');
				return;
			}
			// any other object: its public fields, in the order they are declared
			FieldInfo[] fields = _value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			Array.Sort(fields, delegate(FieldInfo a, FieldInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
			_sb.Append('{');
			for (int i = 0; i < fields.Length; i++)
			{
				if (i > 0) _sb.Append(',');
				WriteString(_sb, fields[i].Name);
				_sb.Append(':');
				WriteValue(_sb, fields[i].GetValue(_value), _depth + 1);
			}
			_sb.Append('}');
		}

		static void WriteString(StringBuilder _sb, string _s)
		{
			_sb.Append('"');
			foreach (char c in _s)
			{
				switch (c)
				{
				case '"': _sb.Append("\\\""); break;
				case '\\': _sb.Append("\\\\"); break;
				case '\b': _sb.Append("\\b"); break;
				case '\f': _sb.Append("\\f"); break;
				case '\n': _sb.Append("\\n"); break;
				case '\r': _sb.Append("\\r"); break;
				case '\t': _sb.Append("\\t"); break;
				default:
					if (c < 0x20 || c == '\u2028' || c == '\u2029')
					{
						_sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					else
					{
						_sb.Append(c);
					}
					break;
				}
			}
			_sb.Append('"');
		}
	}

} // namespace
