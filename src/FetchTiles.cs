/*
 * Holds the tile definitions as a MiniJSON dictionary built in Parse, falling back to the bundled
 * JSON/tiles resource. Only the first instance survives and persists across scenes.
 */
using System.Collections.Generic;

using MiniJSON;

using UnityEngine;

public class FetchTiles : FetchService {
    public bool useLocalWeights = false;
    //The good jsons
    private Dictionary<string,object> downloadedJson = null; //Has priority
    private static FetchTiles myInstance = null;

    public FetchTiles() : base() {}
    
    /// <summary>
    /// May hold the bundled fallback rather than downloaded data, and is null until Parse has run.
    /// </summary>
    public Dictionary<string,object> tilesJson {
        get { return downloadedJson; }
    }

    protected override string BaseKeyString() {
        return "FetchTiles";
    }
    protected override string RemoteFile() {
        return "tiles.txt";
    }
    protected override string ResourcesPath() {
        return "JSON/tiles";
    }    

    public static FetchTiles GetInstance {
        get { return myInstance; }
    }
            
    protected override void Awake() {
        if(myInstance!=null) { //Another version of myself exists!
            GameObject.Destroy(this.gameObject);
            return ;
        }
        myInstance = this;
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    protected override void Parse(string contents) {
        // The cast yields null both for invalid JSON and for a top-level value that is not an
        // object, so either one triggers the fallback.
        downloadedJson = Json.Deserialize(contents) as Dictionary<string,object>;
        if(downloadedJson == null) {
            Debug.LogError("Couldn't get tile JSON");
            TextAsset jsonResource = Resources.Load(ResourcesPath(),(typeof(TextAsset))) as TextAsset;
            downloadedJson = Json.Deserialize(jsonResource.text) as Dictionary<string,object>;
        }
    }
}
