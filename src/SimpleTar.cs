/*
 * Text archive layout: the first line is the separator. A line starting with the separator begins
 * a new file, named by the rest of that line. Every other line is content for the current file.
 * GetFileRepresentation writes the same layout back out.
 */
using System.Collections.Generic;

/** An exceedingly simple tar implementation. Multiple files can be turned
 * into a single text file and then decoded. This is used to package localized text
 * into a single payload instead of creating many text files.
 */
public class SimpleTar {

    /// <summary>
    /// Separator used when an archive is built from a dictionary.
    /// </summary>
    private const string DefaultSeparator = "=|=|=";

    private string separator;
    private Dictionary<string, string> files;

    private SimpleTar() {
    }

    /** Construct from file contents */
    public SimpleTar(string fileContents) {
        ParseFile(fileContents);
    }

    /** Construct from map of file names to contents */
    public SimpleTar(Dictionary<string, string> files) {
        this.files = files;
        this.separator = DefaultSeparator;
    }

    private void ParseFile(string fileContents) {
        // Splitting on both CRLF and LF accepts either line ending. Content is always rejoined
        // with "\n".
        string[] lines = fileContents.Split(new string[] {"\r\n", "\n"}, System.StringSplitOptions.None);

        files = new Dictionary<string, string>();
        if (lines == null) {
            separator = DefaultSeparator;
            return;
        }

        string fileName = string.Empty;
        string fileContent = string.Empty;
        for (int i = 0; i < lines.Length; i++) {
            string line = lines[i];
            // The first line read becomes the separator and is not content.
            if (separator == null) {
                separator = line;
                continue;
            }

            // A header closes the previous file. A header with nothing after the separator starts
            // an unnamed section, and its lines are discarded. With separator "=|=|=", the line
            // "=|=|=a.txt" starts file "a.txt".
            if (line.StartsWith(separator)) {
                if (!string.IsNullOrEmpty(fileName)) {
                    // A repeated file name keeps the last section's content.
                    files[fileName] = fileContent;
                }
                fileContent = string.Empty;
                fileName = string.Empty;

                if (line.Length > this.separator.Length) {
                    fileName = line.Substring(separator.Length);
                }
            } else {
                // Every content line gets a trailing "\n", so a one-line file "x" is stored as
                // "x\n".
                fileContent += line + "\n";
            }
        }

        // The last file has no closing header, so it is saved here.
        if (!string.IsNullOrEmpty(fileName)) {
            files[fileName] = fileContent;
        }
    }

    /** Convert to a text string */
    public string GetFileRepresentation() {
        string fileRepresentation = string.Empty;
        fileRepresentation += separator + "\n";

        foreach (var entry in files) {
            fileRepresentation += separator + entry.Key + "\n";
            fileRepresentation += entry.Value;
            if (!string.IsNullOrEmpty(entry.Value) && !entry.Value.EndsWith("\n")) {
                fileRepresentation += "\n";
            }
        }

        // The parser reads a final "\n" as one more empty content line, so the text ends without one.
        return fileRepresentation.Substring(0, fileRepresentation.Length - 1);
    }

    /** Get the names of all files in the archive */
    public List<string> GetFileNames() {
        // Returns a new list, so changing it does not change the archive.
        return new List<string>(files.Keys);
    }

    /** Fetch a file from the archive */
    public string GetFile(string fileName) {
        string fileContents;
        if (files.TryGetValue(fileName, out fileContents)) {
            return fileContents;
        }
        // Returns null for a name that is not in the archive.
        return null;
    }
}
