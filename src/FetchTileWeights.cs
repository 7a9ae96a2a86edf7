/*
 * Loads tile weight tables from text made of brace-named sections. It keeps one weight dictionary
 * and one variable dictionary per named level, plus a header of string pairs. As a persistent
 * singleton, it builds the enum name lookup in Start and parses ReadCachedContents before handing
 * over to the FetchService base. Because ForceDefaultWeights returns true, downloads are disabled
 * and the contents come from the JSON/weights resource. Parse can run again, for example through
 * ApplyDefaultWeights, and it replaces only the sections present in the new text.
 */
using System;
using System.Collections.Generic;

using MiniJSON;

using UnityEngine;

public class FetchTileWeights : FetchService {
    /// <summary>
    /// Set by the first instance to wake. Any later copy destroys its own GameObject.
    /// </summary>
    static private FetchTileWeights myInstance;
    //Dictionaries for each weight level
    public Dictionary<Tile.TileType,int> weights0;
    public Dictionary<string,int> variables0;
    public Dictionary<Tile.TileType,int> weights250;
    public Dictionary<string,int> variables250;
    public Dictionary<Tile.TileType,int> weights500;
    public Dictionary<string,int> variables500;
    public Dictionary<Tile.TileType,int> weights750;
    public Dictionary<string,int> variables750;
    public Dictionary<Tile.TileType,int> weights1000;
    public Dictionary<string,int> variables1000;
    public Dictionary<Tile.TileType,int> weights1500;
    public Dictionary<string,int> variables1500;
    public Dictionary<Tile.TileType,int> weights2000;
    public Dictionary<string,int> variables2000;
    public Dictionary<Tile.TileType,int> weights2500;
    public Dictionary<string,int> variables2500;
    public Dictionary<Tile.TileType,int> weights3000;
    public Dictionary<string,int> variables3000;
    public Dictionary<Tile.TileType,int> weights4000;
    public Dictionary<string,int> variables4000;
    public Dictionary<Tile.TileType,int> weights5000;
    public Dictionary<string,int> variables5000;
    public Dictionary<Tile.TileType,int> weightsYard;
    public Dictionary<string,int> variablesYard;
    public Dictionary<Tile.TileType,int> weightsRoof;
    public Dictionary<string,int> variablesRoof;
    
    //To convert list to enum, have dictionary
    public Dictionary<string,Tile.TileType> typeNames;
    //A general dictionary for any general string level properties
    public Dictionary<string,string> weightHeader;
    public FetchTileWeights() {
  }
    
    public static FetchTileWeights GetInstance {
        get { return myInstance; }
    }
    
    protected override string BaseKeyString() {
        return "FetchTileWeights";
    }
    protected override string RemoteFile() {
        return "weights.txt";
    }
    protected override string ResourcesPath() {
        return "JSON/weights";
    }   
    protected override string LocalCacheFile() {
        return "weights.txt";
    }
    /// <summary>
    /// Returns true, so DisableDownload and ReadCachedContents both use the bundled weights.
    /// </summary>
    private bool ForceDefaultWeights() {
        return true;
    }
    
    protected override bool DisableDownload() {
        return ForceDefaultWeights();
    }
        
    protected override string ReadCachedContents() {
        if(ForceDefaultWeights()) {
            // Resources.Load returns null when no TextAsset exists at the path, and reading .text
            // would then throw.
            TextAsset jsonResource = Resources.Load(ResourcesPath(),(typeof(TextAsset))) as TextAsset;
            return jsonResource.text;
        }
        return base.ReadCachedContents();
    }
    
    
	protected override void Awake () {
        if(myInstance != null) { //Another version of myself exists!
            GameObject.Destroy(this.gameObject);
            return;
        }
        myInstance = this;

        DontDestroyOnLoad(gameObject);
    }
    
    protected override void Start() {
        // typeNames must exist before any Parse, because handleLine looks up each entry name in
        // it.
        typeNames = new Dictionary<string,Tile.TileType>();
        //Add each enum value to our names list.
        foreach(Tile.TileType t in Enum.GetValues(typeof(Tile.TileType))) {
            // Keys are the exact enum names from ToString, so names in the file are
            // case-sensitive.
            typeNames.Add(t.ToString(),t);
        }
        //Initialize the weight header just in case to blank
        weightHeader = new Dictionary<string,string>();
        //Read our last weights to catch up to the version we have on disk.
        string contents = ReadCachedContents();
        // Parsing here happens before base.Start is entered, so the tables are already filled by
        // then.
        if(contents!=null) {
            Parse(contents);
        }
        base.Start();
    }
    
    /// <summary>
    /// Parses the bundled resource over the current tables. Sections that the resource lacks keep
    /// their current values.
    /// </summary>
    public void ApplyDefaultWeights() {
        UtilScript.LogError("Reverting to default weights, likely because cached or network weights are broken!");
        TextAsset jsonResource = Resources.Load(ResourcesPath(),(typeof(TextAsset))) as TextAsset;
        Parse(jsonResource.text);
    }
    
    /// <summary>
    /// Returns the text after "*name*=" up to the next newline, or null if that marker is absent.
    /// Example: "*Ver*=12\nx" gives "12". Only the last-line case is trimmed.
    /// </summary>
    private string getProperty(string contents, string name) {
        string fullName = "*"+name+"*=";
        int index = contents.IndexOf(fullName);
        if(index >= 0) {
            int valueIndex = index + fullName.Length;
            int end = contents.IndexOf("\n",valueIndex);
            if(end < 0) {
                return contents.Substring(valueIndex).Trim();
            }
            return contents.Substring(valueIndex,(end-valueIndex));
        }
        return null;
    }
    
    protected override void Parse(string contents) {
        // failed stays true unless every section parses. Any exception is swallowed here and only
        // logged below.
        bool failed = true;
        try {
            Dictionary<string,string> tmpHeader = new Dictionary<string,string>();
            //Split the file into sections (texts between brackets)
            string[] sections = contents.Split(new char[] {'{','}'});
            // Splitting on both braces puts each name at an odd index and its body at the next
            // even index. Example: "{0}[Grass][5]{Header}..." gives "", "0", "[Grass][5]",
            // "Header", and so on.
            for(int i = 1; i < sections.Length; i+=2) {
                Dictionary<Tile.TileType,int> weightDict = new Dictionary<Tile.TileType,int>();
                Dictionary<string,int> variableDict = new Dictionary<string,int>();
                //Each text contains type weights, and should be parsed as a line 
                //(meaning some complex whitespace/newline parsing)
                string line1 = sections[i];
                // With an odd number of braces, the last name has no body. This index then throws,
                // and the catch ends parsing.
                string line2 = sections[i + 1];
                // handleLine assigns the weight fields directly, so sections parsed before a
                // failure stay applied even though weightHeader is not replaced.
                handleLine(tmpHeader,weightDict,variableDict,line1,line2);
            }
            weightHeader = tmpHeader;
            failed = false;
            // Called only after a parse without exceptions, and only if a VersionNo instance
            // exists.
            if(VersionNo.GetInstance != null) {
                VersionNo.GetInstance.SetText();
            }
        }catch {}
        if(failed) {
            UtilScript.LogError("Error while trying to apply weights");
        }
    }

    private void handleLine(Dictionary<string,string> tmpHeader, Dictionary<Tile.TileType,int> weightDict, 
            Dictionary<string,int> variableDict, string line1, string line2) {
        // tmp and readingName live outside the per-line loop, so a name left open at the end of
        // one line continues on the next.
        string tmp = string.Empty;
        bool readingName = false;
        // "\r\n" endings produce empty strings here. Those yield no values and are skipped.
        string[] lines = line2.Split(new char[] {'\n','\r'});
        foreach(string line in lines) {
            char[] ca = line.ToCharArray();
            List<string> values = new List<string>();
            
            //A line will have two values within brackets
            for(int i = 0; i < line.Length; i++) {
                //It will also have comments, which start with '!'
                if(ca[i] == '*' || ca[i] == '[') {
                    // '*' and '[' open a name, and '*' and ']' close it. So "[Grass] [10]" and
                    // "*Grass* *10*" both yield two values, and any characters outside them are
                    // ignored.
                    if(!readingName) { 
                        readingName = true;
                        tmp = string.Empty;
                        continue;
                    }
                }
                if(ca[i] == '*' || ca[i] == ']') {
                    if(readingName) { 
                        readingName = false;
                        values.Add(tmp);
                        tmp = string.Empty;
                        continue;
                    }
                }
                // Checked after the delimiters, so '!' also stops a line inside an open name and
                // leaves that name open.
                if(ca[i] == '!') {
                    break;
                }
                if(readingName) {
                    tmp += ca[i];
                }
            }
            //Process the value. First entry should be a type name, second a number.
            if(values.Count == 2 && line1 != "Header") {
                // Exclude marks "not a type": a name found in typeNames goes to weightDict, and
                // any other name goes to variableDict.
                Tile.TileType t = Tile.TileType.Exclude;
                string vName = string.Empty;
                if(typeNames.ContainsKey(values[0])) {
                    t = typeNames[values[0]];
                } else {
                    vName = values[0];
                }
                // int.Parse throws on a non-numeric value, and Add throws on a name repeated
                // within one section. Either one aborts the whole parse through the catch in
                // Parse.
                int weight = int.Parse(values[1]);
                if(t != Tile.TileType.Exclude) {
                    weightDict.Add(t,weight);
                } else {
                    variableDict.Add(vName,weight);
                }
            }else if(line1 == "Header" && values.Count == 2) { //Header info
                //We don't try to convert this to a TileType. Just store a list of strings.
                tmpHeader.Add(values[0],values[1]);
            }
        }
        //Have read through one base weight
        if(line1 == "0") {
            // Names must match exactly, with no surrounding whitespace. Header and unknown names
            // match nothing here, so their dictionaries are discarded.
            weights0 = weightDict;
            variables0 = variableDict;
        }else if(line1 == "250") {
            weights250 = weightDict;
            variables250 = variableDict;
        }else if(line1 == "500") {
            weights500 = weightDict;
            variables500 = variableDict;
        }else if(line1 == "750") {
            weights750 = weightDict;
            variables750 = variableDict;
        }else if(line1 == "1000") {
            weights1000 = weightDict;
            variables1000 = variableDict;
        }else if(line1 == "1500") {
            weights1500 = weightDict;
            variables1500 = variableDict;
        }else if(line1 == "2000") {
            weights2000 = weightDict;
            variables2000 = variableDict;
        }else if(line1 == "2500") {
            weights2500 = weightDict;
            variables2500 = variableDict;
        }else if(line1 == "3000") {
            weights3000 = weightDict;
            variables3000 = variableDict;
        }else if(line1 == "4000") {
            weights4000 = weightDict;
            variables4000 = variableDict;
        }else if(line1 == "5000") {
            weights5000 = weightDict;
            variables5000 = variableDict;
        }else if(line1 == "Roof") {
            weightsRoof = weightDict;
            variablesRoof = variableDict;
        }else if(line1 == "Yard") {
            weightsYard = weightDict;
            variablesYard = variableDict;
        }
    }
}
