/*
 * Lazily created singleton that turns a key into a string for the device language, falling back to
 * English. Each language maps to an ordered list of tables, with downloaded tables in front and
 * bundled Resources tables behind. The first table that has text for the key wins. Reload rebuilds
 * the whole map and then raises DataReloaded, which Localizer components subscribe to.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace LocalizationBrinerex {

    /** Provides strings based on important keywords */
    public class Translator {
        /// <summary>
        /// Starts as an empty lambda. Handlers removed with -= never remove it, so invoking the
        /// event never hits a null delegate.
        /// </summary>
        public static Action DataReloaded = () => {};

        private const string DEFAULT_LANGUAGE = "English";

        public static Translator Instance {
            get {
                // The first access builds the instance, which runs Reload and so raises
                // DataReloaded.
                if (instance == null) {
                    instance = new Translator();
                }
                return instance;
            }
        }
        private static Translator instance;

        public static string DownloadedPath() {
            // FetchLocalizations writes to this same path, so the two always agree.
            return Application.persistentDataPath + "/Localizations/Localizations/";
        }

        /// <summary>
        /// High tables are inserted at the front of a language's list, and Low tables are appended.
        /// </summary>
        private enum TablePriority {
            High,
            Low
        }

        /* A map from the language to the tables for that language. */
        Dictionary<string, List<Table>> languages;

        private Translator() {
            instance = this;
            Reload();
        }

        public void Reload() {
            // A fresh map drops every table from the previous load.
            languages = new Dictionary<string, List<Table>>();

            LoadDefaults();
            // Errors here are swallowed. For example, before the first download the folder may not
            // exist and Directory.GetFiles throws. Bundled tables still load.
            try {
                LoadDownloaded();
            } catch {}

            DataReloaded();
        }

        private void LoadDefaults() {
            // Each TextAsset under Resources/Localizations is keyed by its asset name, so an asset
            // named "English" serves language "English".
            UnityEngine.Object[] localResources = Resources.LoadAll("Localizations", typeof(TextAsset));
            foreach (UnityEngine.Object res in localResources) {
                TextAsset localTable = (TextAsset)res;
                try {
                    var table = new Table(localTable.text);
                    AddTable(localTable.name, table, TablePriority.Low);
                } catch (Exception ex) {
                    UtilScript.LogError("** Error loading bundled localization: " + ex.ToString());
                }
            }
        }

        private void LoadDownloaded() {
            string[] files = Directory.GetFiles(DownloadedPath(), "*.txt");
            foreach (string path in files) {
                // The part after the last '/' is the file name, and removing ".txt" gives the
                // language, so ".../French.txt" becomes "French".
                string[] parts = path.Split('/', '\'');
                string filename = parts[parts.Length - 1];
                string language = filename.Replace(".txt", string.Empty);

                try {
                    string jsonTable;
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                        using (StreamReader reader = new StreamReader(stream)) {
                            jsonTable = reader.ReadToEnd();
                        }
                    }

                    // A downloaded table overrides bundled text key by key. Keys it lacks still
                    // come from the bundled table behind it.
                    AddTable(language, new Table(jsonTable), TablePriority.High);
                } catch (Exception ex) {
                    UtilScript.Log("Error loading downloaded localization: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// When several High tables share a language, each new one goes in front of the earlier
        /// ones.
        /// </summary>
        private void AddTable(string language, Table table, TablePriority priority) {
            List<Table> tables;
            if (!languages.TryGetValue(language, out tables)) {
                tables = new List<Table>(1);
                languages[language] = tables;
            }

            if (priority == TablePriority.High) {
                tables.Insert(0, table);
            } else {
                tables.Add(table);
            }
        }

        public string GetString(string name) {
            string str;
            if (!TryGetString(name, out str)) {
                // Throws when the key has no text in either the device language or English.
                throw new Exception("Translation string not found!!");
            }
            return str;
        }

        public bool TryGetString(string name, out string str) {
            // The "G" format gives the SystemLanguage enum name, for example "French", which must
            // match a table's language name.
            string language = Application.systemLanguage.ToString("G");
            if (TryGetString(name, language, out str)) {
                return true;
            }
            // Falls back to English when the device language has no table or no text for the key.
            return TryGetString(name, DEFAULT_LANGUAGE, out str);
        }

        public bool TryGetString(string name, string language, out string str) {
            str = null;

            List<Table> tables;
            if (!languages.TryGetValue(language, out tables)) {
                return false;
            }

            // Checks tables in priority order. A table that has the key but null text is skipped.
            foreach (Table table in tables) {
                if (table.HasString(name)) {
                    str = table.GetString(name);
                    return true;
                }
            }

            return false;
        }
    }
}
