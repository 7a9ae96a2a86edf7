/*
 * Persistent, single-instance FetchService that receives a SimpleTar bundle of localization tables
 * and writes each table as a file under Translator.DownloadedPath, replacing the previous
 * download. Afterwards it makes Translator rebuild its tables, which refreshes every Localizer.
 * Awake destroys any later duplicate before base.Awake runs, so only the first instance fetches.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using LocalizationBrinerex;

public class FetchLocalizations : FetchService {

    private static FetchLocalizations myInstance;

    /// <summary>
    /// Key and remote file name that the FetchService base uses.
    /// </summary>
    protected override string BaseKeyString() {
        return "FetchLocalizations";   
    }

    protected override string RemoteFile() {
        return "Localizations.txt";
    }

    protected override void Awake() {
        if (myInstance != null) {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }

        myInstance = this;

        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

        base.Awake();
    }


    /// <summary>
    /// An archive with no files returns early and keeps the files already on disk.
    /// </summary>
    protected override void Parse(string contents) {
        SimpleTar tar = new SimpleTar(contents);

        List<string> fileNames = tar.GetFileNames();
        if (fileNames.Count == 0) {
            return;
        }

        Directory.CreateDirectory(Translator.DownloadedPath());

        // Deletes every old .txt file first, so a language missing from the new bundle no longer
        // loads.
        string[] files = Directory.GetFiles(Translator.DownloadedPath(), "*.txt");
        foreach (string file in files) {
            File.Delete(file);
        }

        string basePath = Path.GetFullPath(Translator.DownloadedPath());
        foreach (string name in fileNames) {
            // Resolves each archive name against the base folder and skips names that land outside
            // it or on the folder itself. For example, "../x.txt" is skipped and "French.txt" is
            // written.
            string path = Path.GetFullPath(Path.Combine(basePath, name));
            if (!path.StartsWith(basePath, StringComparison.Ordinal) || path.Length == basePath.Length) {
                continue;
            }
            WriteFile(path, tar.GetFile(name));
        }

        // Runs only after all files are written, so the reload sees the complete new set.
        Translator.Instance.Reload();
    }

    private void WriteFile(String path, String contents) {
        // FileMode.Create truncates an existing file before writing.
        using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
            using (StreamWriter writer = new StreamWriter(stream)) {
                writer.Write(contents);
            }
        }
    }
}
