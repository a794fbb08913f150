using System;
using System.Collections;
using UnityEngine;

// A local notification the game leaves on the device when the player leaves it. NotificationsManager schedules
// each one in the loaded scenes that is Schedulable when the game pauses, and hands its CustomData back to
// process_notification when the player opens the game from it.
public abstract class Notification : MonoBehaviour
{
	public abstract string Name { get; }
	public abstract string ChannelId { get; }
	public abstract string ChannelTitle { get; }
	public abstract DateTime FireTime { get; }
	public abstract string AlertTypeId { get; }
	public abstract string AlertActionText { get; }
	public abstract string AlertBodyText { get; }
	public abstract string AlertTitleText { get; }
	public abstract string TickerText { get; }
	public abstract string IconName { get; }
	public abstract Hashtable CustomData { get; }
	public abstract bool Schedulable { get; }
	public abstract string MetricId { get; }

	public abstract void process_notification(Hashtable custom_data);
}
