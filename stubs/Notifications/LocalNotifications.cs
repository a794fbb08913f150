// Stand-in for the device's local-notification service (Android's notification channels and alarm-scheduled notifications)
// behind NotificationsManager: it records what is scheduled and cancelled and prints it; nothing is shown. A test's own
// call to open(id) plays the player tapping a scheduled notification, which the game then reads as the one it was opened from.
using System;
using System.Collections;
using System.Collections.Generic;

public class LocalNotification
{
    public int id;
    public string channel_id;
    public string channel_title;
    public string title;
    public string body;
    public string ticker;
    public string action;
    public string icon;
    public DateTime fire_time;
    public Hashtable user_info;
}

public static class LocalNotifications
{
    private static readonly List<LocalNotification> s_scheduled = new List<LocalNotification>();
    private static readonly List<LocalNotification> s_cancelled = new List<LocalNotification>();
    private static LocalNotification s_opened_notification;
    private static int s_next_id = 1;

    // Returns the id the device gave the notification.
    public static int schedule(LocalNotification notification)
    {
        notification.id = s_next_id++;
        s_scheduled.Add(notification);
        Console.WriteLine("[LocalNotifications] scheduled #" + notification.id + " at " + notification.fire_time.ToString("yyyy-MM-dd HH:mm:ss")
            + " on channel '" + notification.channel_id + "': " + notification.title + ": " + notification.body);
        return notification.id;
    }

    public static void cancel_all()
    {
        if (s_scheduled.Count == 0)
        {
            return;
        }
        Console.WriteLine("[LocalNotifications] cancelled " + s_scheduled.Count + " scheduled notification(s)");
        s_cancelled.AddRange(s_scheduled);
        s_scheduled.Clear();
    }

    // The notification the player opened the game from since the last call, else null.
    public static LocalNotification take_opened_notification()
    {
        LocalNotification opened = s_opened_notification;
        s_opened_notification = null;
        return opened;
    }

    // Test hook: the scheduled notification with that id fires and the player taps it.
    public static bool open(int id)
    {
        LocalNotification notification = s_scheduled.Find(scheduled_notification => scheduled_notification.id == id);
        if (notification == null)
        {
            return false;
        }
        s_scheduled.Remove(notification);
        s_opened_notification = notification;
        Console.WriteLine("[LocalNotifications] opened #" + id + ": " + notification.title + ": " + notification.body);
        return true;
    }
}
