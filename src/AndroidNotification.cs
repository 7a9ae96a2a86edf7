/*
 * Holds notification fields in a string-keyed dictionary, with each property reading and writing
 * the entry of its own name.
 */
using System.Collections.Generic;
public class AndroidNotification
	: Dictionary<string, object>
{
  public int notificationId
  {
    set { this["notificationId"] = value; }
    // Getters throw KeyNotFoundException before the key is set, and InvalidCastException if
    // another type was stored there.
    get { return (int)this["notificationId"]; }
  }
  public string title
  {
    set { this["title"] = value; }
    get { return (string)this["title"]; }
  }
  public string tickerText
  {
    set { this["tickerText"] = value; }
    get { return (string)this["tickerText"]; }
  }
  public long notifyTime
  {
    set { this["notifyTime"] = value; }
    get { return (long)this["notifyTime"]; }
  }
  public string alertBody
  {
    set { this["alertBody"] = value; }
    get { return (string)this["alertBody"]; }
  }
}
