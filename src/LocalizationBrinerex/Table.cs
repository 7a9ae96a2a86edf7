/*
 * Read-only localization table mapping keys to a text and an optional sound name, parsed from JSON
 * with MiniJSON. The constructor keeps only entries whose values are JSON objects. The Has methods
 * tell a missing key apart from an entry that lacks the field, and Translator relies on HasString
 * before calling GetString.
 */
using System.Collections.Generic;

namespace LocalizationBrinerex {

    /** A localization table, using JSON as an object notation.
     * {
     *  "someKey": {
     *      "text": "The test string",
     *      "sound": "someSound"
     *  },
     *  "anotherKey": {
     *      "text": "Hello"
     *  }
     * }
     */
    public class Table {
        public const string JSON_TEXT_KEY = "text";
        public const string JSON_SOUND_KEY = "sound";

        public class Entry {
            public string Text;
            public string Sound;

            public Entry(string text, string sound) {
                this.Text = text;
                this.Sound = sound;
            }

            /// <summary>
            /// A field that is missing or not a string stays null, because of the `as string` cast.
            /// </summary>
            public Entry(Dictionary<string, object> jsonData) {
                object text;
                if (jsonData.TryGetValue(JSON_TEXT_KEY, out text)) {
                    this.Text = text as string;
                }

                object sound;
                if (jsonData.TryGetValue(JSON_SOUND_KEY, out sound)) {
                    this.Sound = sound as string;
                }
            }
        }

        /// <summary>
        /// Protected so MutableTable can change entries directly.
        /// </summary>
        protected Dictionary<string, Entry> entries;
        public Table(string jsonString) {
            // A root that is not a JSON object gives null here, and the result is an empty table.
            Dictionary<string, object> jsonData = MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;

            entries = new Dictionary<string, Entry>();
            if (jsonData != null) {
                foreach (KeyValuePair<string, object> entry in jsonData) {
                    // Values that are not objects, such as "k": "hello", are skipped.
                    Dictionary<string, object> e = entry.Value as Dictionary<string, object>;
                    if (e != null) {
                        entries[entry.Key] = new Entry(e);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it alter this table.
        /// </summary>
        public Dictionary<string, Entry> Entries {
            get {
                return this.entries;
            }
        }

        /// <summary>
        /// Returns a sorted copy of the keys, using the default string comparer.
        /// </summary>
        public List<string> GetAllKeys() {
            List<string> keys = new List<string>(entries.Keys);
            keys.Sort();
            return keys;
        }

        /// <summary>
        /// True only when the key exists and its entry has non-null Text.
        /// </summary>
        public bool HasString(string key) {
            Entry entry;
            if (entries.TryGetValue(key, out entry) && entry.Text != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null both for a missing key and for an entry without text. Use HasString to tell
        /// these apart.
        /// </summary>
        public string GetString(string key) {
            Entry entry;
            if (entries.TryGetValue(key, out entry)) {
                return entry.Text;
            }
            return null;
        }

        public bool HasSound(string key) {
            Entry entry;
            if (entries.TryGetValue(key, out entry) && entry.Sound != null) {
                return true;
            }
            return false;
        }

        public string GetSound(string key) {
            Entry entry;
            if (entries.TryGetValue(key, out entry)) {
                return entry.Sound;
            }
            return null;
        }
    }
}
