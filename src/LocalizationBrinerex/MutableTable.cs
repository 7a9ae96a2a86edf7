/*
 * Editable localization table that can be written back to the same JSON shape Table reads, have
 * entries added, replaced or removed, and be synced to another table's key set.
 */
using System.Collections.Generic;

namespace LocalizationBrinerex {

    public class MutableTable : Table {
        public MutableTable(string jsonString) : base(jsonString) {
        }

        /// <summary>
        /// A null Text or Sound is left out, so an entry with neither becomes an empty object.
        /// </summary>
        public string ToJSON() {
            Dictionary<string, Dictionary<string, string>> jsonData = new Dictionary<string, Dictionary<string, string>>();
            foreach (KeyValuePair<string, Entry> kvPair in entries) {
                Dictionary<string, string> outer = new Dictionary<string, string>();

                Entry entry = kvPair.Value;
                if (entry.Text != null) {
                    outer[JSON_TEXT_KEY] = entry.Text;
                }

                if (entry.Sound != null) {
                    outer[JSON_SOUND_KEY] = entry.Sound;
                }

                jsonData[kvPair.Key] = outer;
            }

            return MiniJSON.Json.Serialize(jsonData);
        }

        public void AddOrUpdate(string key, string text, string sound) {
            Entry entry = new Entry(text, sound);
            // Replaces the whole entry, so passing a null sound drops any sound stored before.
            entries[key] = entry;
        }

        public void Remove(string key) {
            entries.Remove(key);
        }

        /// <summary>
        /// Makes this table's keys equal the other table's keys. Missing keys are copied over,
        /// extra keys are removed, and shared keys keep this table's own values. With this table
        /// holding a and b and the other holding b and c, the result is b (unchanged) and c.
        /// </summary>
        public void ImportOtherTable(MutableTable table) {
            foreach (var entry in table.Entries) {
                if (!entries.ContainsKey(entry.Key)) {
                    AddOrUpdate(entry.Key, entry.Value.Text, entry.Value.Sound);
                }
            }

            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            List<string> keysToRemove = new List<string>();
            foreach (var entry in entries) {
                if (!table.Entries.ContainsKey(entry.Key)) {
                    keysToRemove.Add(entry.Key);
                }
            }
            foreach (string key in keysToRemove) {
                Remove(key);
            }
        }
    }
}
