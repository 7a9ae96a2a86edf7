/*
 * Static helpers shared across the game: debug logging gated by a constant, clock values, layer
 * and activation changes over a hierarchy, number formatting for display, typed reads with
 * defaults from a string-keyed parsed JSON dictionary, and month/day/year date parsing. No method
 * keeps state; each works only from its arguments, the clock or Application.dataPath.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UtilScript : MonoBehaviour
{

    /// <summary>
    /// Always returns false as written.
    /// </summary>
    public static bool isShittyDevice()
    {

        return false;
        
    }

    public static int Millis()
    {
        // Combines only the second and millisecond parts of the local time, so the value runs from
        // 0 to 59999 and wraps every minute: at 12:00:07.250 it gives 7250. DateTime.Now is read
        // once, so both parts come from the same instant.
        DateTime now = DateTime.Now;
        return now.Millisecond + (now.Second*1000);
    }

    /// <summary>
    /// Depth-first recursion that gives the object and every descendant the same layer.
    /// </summary>
    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
            SetLayerRecursively(child.gameObject, layer);
    } 

    // Current time in seconds since 1st Jan 1970
    public static float CurrentUnixTime()
    {
        return UnixTime(DateTime.UtcNow);
    }

    // Returns seconds since 1st Jan 1970
    public static float UnixTime(DateTime useTime)
    {
        var epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // DateTime subtraction ignores Kind, so the argument must already be UTC for the result to
        // be true Unix seconds.
        return (float)(useTime - epochStart).TotalSeconds;
    }

    public static void Log(string s)
    {
        // All three log methods print nothing unless GameConstants.VERBOSE_DEBUGGING is true.
        if (GameConstants.VERBOSE_DEBUGGING)
        {
            UnityEngine.Debug.Log(s);
        }
        return;
    }

    public static void LogWarning(string s)
    {
        if (GameConstants.VERBOSE_DEBUGGING)
        {
            UnityEngine.Debug.LogWarning(s);
        }
        return;
    }

    public static void LogError(string s)
    {
        if (GameConstants.VERBOSE_DEBUGGING)
        {
            UnityEngine.Debug.LogError(s);
        }
        return;
    }

    /// <summary>
    /// Assumes dataPath ends in a five-character segment and contains a '/': a shorter path makes
    /// Substring throw, and a path with no '/' gives LastIndexOf -1, which also throws.
    /// </summary>
    public static string GetiPhoneDocumentsPath()
    {
        // Your game has read+write access to /var/mobile/Applications/XXXXXXXXXXXXXXXXXXXXXXXXXXXX/Documents
        // Application.dataPath returns              
        // /var/mobile/Applications/XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX/myappname.app/Data
        // Strip "/Data" from path 
        string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        // Strip application name
        path = path.Substring(0, path.LastIndexOf('/'));
        return  path + "/Documents";
    }

    public static string FormatNumber(long num)
    {
        // The "#,#" pattern groups thousands with the current culture's separator, so 1234567
        // becomes "1,234,567", and zero becomes an empty string because '#' digits are optional.
        return string.Format("{0:#,#}", num);
    }

    public static string FormatFloat(float num)
    {
        // Keeps at most two decimals and drops leading and trailing zeros: 3.14159 gives "3.14",
        // 0.5 gives ".5" and 0 gives "".
        return string.Format("{0:#.##}", num);
    }

    public static string FormatLargeValues(int intValue)
    {
        int decimalPlaces = 0;
        // With decimalPlaces at 0, powerOf10 is 1, so every multiply and divide by it below leaves
        // values unchanged.
        int powerOf10 = (int)Mathf.Pow(10, decimalPlaces);

        int displayUnitValue;
        int denominator = 1;
        string valueString = string.Empty;

        if (intValue >= 100000)
        {
            valueString = "M";
            decimalPlaces = 0;
            denominator = 1000000;
        }

        if (intValue >= 100000)
        {
            // Integer division takes the whole millions: 2345678 gives 2.
            int millions = (int)(intValue * powerOf10) / 1000000;
            float fMillions = (float)millions / powerOf10;
            string partOne = string.Empty;
            // Below one million the millions part is 0 and is left out, so 250000 becomes "250K".
            if (fMillions > 0)
                partOne = fMillions + "M";

            // The thousands are counted from what remains after the millions: 2345678 leaves
            // 345678, giving 345 and the result "2M345K".
            int remainder = intValue % 1000000;
            intValue = remainder;
            decimalPlaces = 0;
            denominator = 1000;
            int k = (int)(intValue * powerOf10) / denominator;
            float fK = (float)k / powerOf10;

            // The K part is always appended, even when it is zero: 3000000 gives "3M0K".
            partOne += fK + "K";
            return partOne;
        }
        else
        {
            // Under 100000 the denominator stays 1, so the value is shown in full with grouping:
            // 54321 gives "54,321".
            displayUnitValue = (int)(intValue * powerOf10) / denominator;
            float x = (float)displayUnitValue / powerOf10;
            string valueText = string.Format("{0:#,#}", x);
            // The "#,#" format turns zero into an empty string, so it is replaced by "0".
            if (valueText == string.Empty)
            {
                valueText = "0";
            }
            valueText += valueString;
            return valueText;
        }
    }

    /// <summary>
    /// Each ParseJson method returns its default only when the key is absent; a null dict makes
    /// ContainsKey throw. Convert.ToInt32 parses numeric strings, rounds fractional numbers and
    /// turns a null value into 0.
    /// </summary>
    public static int ParseJsonInt(Dictionary<string, object> dict, string key, int dflt = 0)
    {
        if (dict.ContainsKey(key))
        {
            return Convert.ToInt32(dict[key]);
        }
        return dflt;
    }

    public static float ParseJsonFloat(Dictionary<string, object> dict, string key, float dflt = -1)
    {
        if (dict.ContainsKey(key))
        {
            // Goes through decimal before narrowing to float; a missing key gives the default of
            // -1, not 0.
            return (float)Convert.ToDecimal(dict[key]);
        }
        return dflt;
    }
    public static bool ParseJsonBool(Dictionary<string, object> dict, string key, bool dflt = false)
    {
        if (dict.ContainsKey(key))
        {
            // Only values that convert to 1 count as true: the number 1, the string "1" or the
            // boolean true; 0 and 2 are both false.
            return Convert.ToInt32(dict[key]) == 1;
        }
        return dflt;
    }

    public static string ParseJsonString(Dictionary<string, object> dict, string key, string dflt = null)
    {
        if (dict.ContainsKey(key))
        {
            // A key that is present with a null value yields an empty string, not null or the
            // default.
            return Convert.ToString(dict[key]);
        }
        return dflt;
    }

    // Parses a month/day/year date as used by Facebook, or returns null
    public static DateTime? ParseFBDate(string dateString)
    {
        if (dateString == null)
            return null;
        // Expects exactly three slash-separated integers, e.g. "12/31/1990"; any other shape
        // returns null.
        string[] parts = dateString.Split('/');
        if (parts.Length != 3)
            return null;
        int month;
        if (!int.TryParse(parts[0], out month))
            return null;
        int day;
        if (!int.TryParse(parts[1], out day))
            return null;
        int year;
        if (!int.TryParse(parts[2], out year))
            return null;

        // Parts that parse but are out of range, such as month 13, reach the DateTime constructor,
        // which throws instead of returning null.
        return new DateTime(year, month, day);
    }

    public static void SetChildrenActive(GameObject go, bool activ)
    {
        // Only direct children change state; their own children keep their flags, though they
        // still follow their parent's visibility in the hierarchy.
        for (int i = 0, imax = go.transform.childCount; i < imax; ++i)
        {
            Transform t = go.transform.GetChild(i);
            t.gameObject.SetActive(activ);
        }
    }
}
