/*
 * Holds string values under string keys and converts the whole map to and from JSON. Ints and
 * bools are saved as their ToString text and parsed back on each read. addInt reads the value,
 * adds to it and writes it back, starting from 0 when the key is absent.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSONMoehre {
	// A flat key/value list, saved as JSON, that the engine's storage and configs share.
	public class Plist {
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public int getInt(string key, int defaultValue) {
			string value;
			return values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public void setInt(string key, int value) {
			values[key] = value.ToString();
		}

		public void addInt(string key, int value) {
			setInt(key, getInt(key, 0) + value);
		}

		public bool getBool(string key, bool defaultValue) {
			string value;
			// Only the exact text True counts as true.
			return values.TryGetValue(key, out value) ? value == "True" : defaultValue;
		}

		public void setBool(string key, bool value) {
			values[key] = value.ToString();
		}

		public string getString(string key, string defaultValue) {
			string value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public void setString(string key, string value) {
			values[key] = value;
		}

		public void removePrefix(string prefix) {
			// Keys are copied to a list first, since removing entries while enumerating the
			// dictionary itself would throw.
			foreach (string key in new List<string>(values.Keys)) if (key.StartsWith(prefix)) values.Remove(key);
		}

		public string ToJSON() {
			return JsonSerializer.Serialize(values);
		}

		public static Plist FromJSON(string json) {
			Plist plist = new Plist();
			if (!string.IsNullOrEmpty(json)) {
				plist.values = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
			}
			return plist;
		}
	}
}
