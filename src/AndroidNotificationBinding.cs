/*
 * Notifications queue in a shared static list until CommitNotifications serializes the whole queue
 * to JSON, hands it to the native YerdyUnity Java class in one call, and then starts an empty
 * queue. AddNotification must therefore come before the commit. PurgeNotifications does not touch
 * the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class AndroidNotificationBinding {

    static List<AndroidNotification> androidNotifications = new List<AndroidNotification>();

    public static void PurgeNotifications(int id) {
        Debug.Log ("AndroidNotificationBinding - purge with id " + id);
        // A new Java object is created for each call and released by the using block.
        using (AndroidJavaObject yerdyUnity = new AndroidJavaObject ("com.yerdy.services.YerdyUnity")) {
            yerdyUnity.Call ("purgeLocalNotifications", id);
        }
    }

    /// <summary>
    /// Add the notification to local notifications to be scheduled
    /// </summary>
    /// <param name="notify"></param>
    public static void AddNotification(AndroidNotification notify) {
        Debug.Log ("AndroidNotificationBinding - add notification: " + notify.title);
        androidNotifications.Add (notify);
    }

    /// <summary>
    /// Commits all notifications by calling yerdy sdk
    /// </summary>
    public static void CommitNotifications() {

        string notifsToCommit = MiniJSON.Json.Serialize (androidNotifications);

        Debug.Log ("AndroidNotificationBinding - call notifications over YerdyUnity...");

        using (AndroidJavaObject droplet = new AndroidJavaObject ("com.yerdy.services.YerdyUnity")) {
            droplet.Call ("commitLocalNotifications", notifsToCommit);
        }

        // This only runs if the native call returns, so a thrown exception leaves the queue
        // intact.
        androidNotifications = new List<AndroidNotification> ();
    }

}
