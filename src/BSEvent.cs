/*
 * Holds one timed community event as read from a backend JSON object; the event services build one
 * of these for each entry of their array replies.
 */
using System;
using System.Collections.Generic;

public class BSEvent
{
  public int count = 0;
  public int target = 0;
  /// <summary>
  /// Stays -1 when the reply has no matching key, and so does secondsToStart.
  /// </summary>
  public int secondsRemaining = -1;
  public int secondsToStart = -1;
  public DateTime timeFetched;
  public DateTime endDate;
  public string eventKey = null;
  public string eventUuid = null;
  public EventStatus status;

  public BSEvent(){

  }

  public BSEvent(Dictionary<string, object> obj)
  {
    // Local clock time at parse, taken together with the seconds counts read from the same reply.
    timeFetched = System.DateTime.Now;

    object countObj;
    if( obj.TryGetValue("Count", out countObj) ){
      // Convert.ToUInt64 accepts a numeric or numeric-string value but throws OverflowException on
      // a negative one; the same holds for the other counts below.
      count = (int)Convert.ToUInt64(countObj);
    }

    object targetObj;
    if( obj.TryGetValue("Target", out targetObj) ){
      target = (int)Convert.ToUInt64(targetObj);
    }

    object secRemainingObj;
    if( obj.TryGetValue("SecondsRemaining", out secRemainingObj) ){
      secondsRemaining = (int)Convert.ToUInt64(secRemainingObj);
    }

    object secondsToStartObj;
    if( obj.TryGetValue("SecondsBeforeStart", out secondsToStartObj) ){
      secondsToStart = (int)Convert.ToUInt64(secondsToStartObj);
    }

    object eventKeyObj;
    if( obj.TryGetValue("EventKey", out eventKeyObj) ){
      eventKey = eventKeyObj as string;
    }

    object eventUUIDObj;
    if( obj.TryGetValue("Uuid", out eventUUIDObj) ){
      eventUuid = eventUUIDObj as string;
    }

    // EndDate must be a string that DateTime.Parse accepts under the current culture; status is
    // never set here and keeps its default.
    if( obj.ContainsKey("EndDate")){
      endDate = DateTime.Parse( (string)obj[ "EndDate" ]);
    };
  }

  public override string ToString(){
    return "Event " + eventKey + " (" + eventUuid + "), seconds remain: " + secondsRemaining + ", seconds to start: " + secondsToStart + ", count:" + count + ", target:" + target;
  }

}
