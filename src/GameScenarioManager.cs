/*
 * Loads a comma-separated text resource in Awake into a static lookup from scenario name to
 * integer list, which GetValuesForScenario reads. Lines starting with # are skipped, and the first
 * line for a name wins.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameScenarioManager : MonoBehaviour
{
  public string matrixFileName = "GameScenarios";
  public static Dictionary<string, List<int>> validGameScenarios = new Dictionary<string, List<int>>();
  public int player1_startGems;
  public int player1_startMagic;
  public int player2_startGems;
  public int player2_startMagic;

  public static GameScenarioManager instance;

  void Awake ()
  {
    instance = this;
    TextAsset txt = Resources.Load(matrixFileName) as TextAsset;
    // Splits on both newline characters. A line "x,3,5" becomes key "x" with [3, 5], and any
    // non-numeric field after the key makes int.Parse throw.
    string[] txtArray = txt.text.Split(new char[]{'\n', '\r'});
    
    foreach(string j in txtArray)
    {
      // Ignore comment lines
      if (j.StartsWith("#")) continue;
      
      string[] tmp = j.Split(new char[]{','});
      
      List<int> lst = new List<int>();
      int counter = 0;
      string key = string.Empty;
      foreach(string k in tmp)
      {
        if( counter == 0 )
        {
          key = k;
        }
        else
        {
          lst.Add(int.Parse(k));
        }
        counter++;
      }
      if(!validGameScenarios.ContainsKey(key))
      {
        validGameScenarios.Add(key, lst);
      }
    }
  }

  public static List<int> GetValuesForScenario(string scenarioName)
  {
    // Throws KeyNotFoundException for a name that was not loaded.
    return validGameScenarios[scenarioName];
  }
}
