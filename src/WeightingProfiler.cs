/*
 * Tallies tile categories and object names as tiles are generated, keyed by the section index that
 * TileWeightManager.currentDictionary holds at each call, and builds a text report of the counts.
 * Roof and yard tile sets get their own tallies, which are not split by section. Awake creates the
 * dictionaries and publishes the instance; Start then fetches the tile generator, which
 * RegisterCategory needs, so categories must not be registered before Start has run. PrintReport
 * walks the same dictionaries that the Register methods fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WeightingProfiler : MonoBehaviour 
{
    /// <summary>
    /// Section index, then object name, then the number of times that name was registered.
    /// </summary>
    Dictionary<int,Dictionary<string,int>> objectCount;
    /// <summary>
    /// Section index, then tile type, then a count. A section's first registration seeds every
    /// TileType with 0, so its report also lists types that never occurred.
    /// </summary>
    Dictionary<int,Dictionary<Tile.TileType,int>> categoryCount;
    Dictionary<Tile.TileType, int> roofDict;
    Dictionary<Tile.TileType, int> yardDict;

    TileGenerator tileGenerator;
    /// <summary>
    /// Set by the most recent Awake, so it stays null until some instance has woken.
    /// </summary>
    static WeightingProfiler myInstance;
    public static WeightingProfiler instance
    {
        get 
        {
            return myInstance;
        }
    }

	// Use this for initialization
	void Awake () 
    {
        objectCount = new Dictionary<int, Dictionary<string, int>>();
        categoryCount = new Dictionary<int, Dictionary<Tile.TileType, int>>();
        yardDict = new Dictionary<Tile.TileType, int>();
        roofDict = new Dictionary<Tile.TileType, int>();
        myInstance = this;
	}

    void Start()
    {
        tileGenerator = TileGenerator.GetInstance;
    }

    public void RegisterCategory(Tile.TileType category)
    {
        // A section index of -1 is folded into 0, so counts made with no current section are
        // reported under section 0.
        int index = TileWeightManager.currentDictionary;
        if (index == -1) index = 0;

        // The roof and yard tile sets take precedence over the section index; their counts pool
        // across all sections.
        if (tileGenerator.currentTileSet == TileGenerator.TileSet.Roof)
        {
            if (roofDict.ContainsKey(category))
                roofDict[category]++;
            else
                roofDict.Add(category, 1);
        }
        else if (tileGenerator.currentTileSet == TileGenerator.TileSet.Yard)
        {
            if (yardDict.ContainsKey(category))
                yardDict[category]++;
            else
                yardDict.Add(category, 1);
        }
        else if (categoryCount.ContainsKey(index))
        {
            Dictionary<Tile.TileType, int> curDict = categoryCount[index];
            if (curDict.ContainsKey(category))
                curDict[category]++;
            else
                curDict.Add(category, 1);
        }
        else
        {
            Dictionary<Tile.TileType, int> tmp = new Dictionary<Tile.TileType, int>();
            // Seeds a zero for every TileType so that the increment below always finds its key.
            var values = Enum.GetValues(typeof(Tile.TileType));
            foreach (Tile.TileType t in values)
            {
                tmp.Add(t, 0);
            }

            tmp[category]++;
            categoryCount.Add(index, tmp);
        }
    }

    /// <summary>
    /// Unlike categories, object names are not seeded: a section lists only names that were
    /// actually registered, starting at 1.
    /// </summary>
    public void RegisterObject(string name)
    {
        int index = TileWeightManager.currentDictionary;
        if (index == -1) index = 0;

        if (objectCount.ContainsKey(index))
        {
            Dictionary<string, int> curDict = objectCount[index];
            if (curDict.ContainsKey(name))
                curDict[name]++;
            else
                curDict.Add(name, 1);
        }
        else
        {
            Dictionary<string, int> tmp = new Dictionary<string, int>();
            tmp.Add(name, 1);
            objectCount.Add(index, tmp);
        }
    }

    /// <summary>
    /// The default of -100 means every section. It scans sections -1 through 5999, each with its
    /// object counts followed by its category counts, then appends the roof and yard totals;
    /// sections outside that range are left out. Passing a section gives only that section, without
    /// roof or yard data, and a section with no data leaves the string empty.
    /// </summary>
    public void PrintReport(int section = -100)
    {
        string reportString = string.Empty;
        if (section == -100)
        {
            for (int s = -1; s < 6000; s++)
            {
                if (categoryCount.ContainsKey(s) || objectCount.ContainsKey(s))
                {
                    reportString += "** " + s + " report **\n";
                    if (objectCount.ContainsKey(s))
                    {
                        Dictionary<string, int> objectDict = objectCount[s];
                        foreach (KeyValuePair<string, int> obj in objectDict)
                        {
                            reportString += obj.Key + ":\t" + obj.Value + "\n";
                        }
                    }

                    if (categoryCount.ContainsKey(s))
                    {
                        Dictionary<Tile.TileType, int> categoryDict = categoryCount[s];
                        foreach (KeyValuePair<Tile.TileType, int> obj in categoryDict)
                        {
                            reportString += obj.Key + ":\t" + obj.Value + "\n";
                        }

                    }

                    reportString += "\n";
                }
            }
            if(roofDict.Count > 0)
            {
                reportString += "** Roof report **\n";
                foreach (KeyValuePair<Tile.TileType, int> categoryDict in roofDict)
                {
                    reportString += categoryDict.Key + ":\t" + categoryDict.Value + "\n";
                }
            }

            if (yardDict.Count > 0)
            {
                reportString += "** Yard report **\n";
                foreach (KeyValuePair<Tile.TileType, int> categoryDict in yardDict)
                {
                    reportString += categoryDict.Key + ":\t" + categoryDict.Value + "\n";
                }
            }
        }
        else if (categoryCount.ContainsKey(section) || objectCount.ContainsKey(section))
        {
            reportString += "** " + section + " report **\n";
            if (objectCount.ContainsKey(section))
            {
                Dictionary<string, int> objectDict = objectCount[section];
                foreach (KeyValuePair<string, int> obj in objectDict)
                {
                    reportString += obj.Key + ":\t" + obj.Value + "\n";
                }
            }

            if (categoryCount.ContainsKey(section))
            {
                Dictionary<Tile.TileType, int> categoryDict = categoryCount[section];
                foreach (KeyValuePair<Tile.TileType, int> obj in categoryDict)
                {
                    reportString += obj.Key + ":\t" + obj.Value + "\n";
                }

            }

            reportString += "\n";
        }
        Debug.Log(reportString);
    }
}
