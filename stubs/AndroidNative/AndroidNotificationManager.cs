// Plain stand-in for the SA Android Native local notifications (device calls, not rebuilt): scheduled notifications are kept in a list and logged, none is shown.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
{
	/// <summary>Host/test switch: the id of the notification the app was launched from; null (default) = a normal launch.</summary>
	public static int? LaunchNotificationId;

	public List<AndroidNotificationBuilder> Scheduled = new List<AndroidNotificationBuilder>();

	public event Action<int> OnNotificationIdLoaded;

	public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
	{
		// A notification with the same id replaces the earlier one.
		Scheduled.RemoveAll(b => b.Id == builder.Id);
		Scheduled.Add(builder);
		Debug.Log("AndroidNotification: scheduled " + builder.Id + " in " + builder.Time + " s : " + builder.Title + " : " + builder.Message);
		return builder.Id;
	}

	public void CancelAllLocalNotifications()
	{
		Debug.Log("AndroidNotification: cancelled all (" + Scheduled.Count + ")");
		Scheduled.Clear();
	}

	public void LocadAppLaunchNotificationId()
	{
		if (LaunchNotificationId.HasValue && OnNotificationIdLoaded != null)
			OnNotificationIdLoaded(LaunchNotificationId.Value);
	}
}

public class AndroidNotificationBuilder
{
	private readonly int m_id;
	private readonly string m_title;
	private readonly string m_message;
	private readonly int m_time;

	public AndroidNotificationBuilder(int id, string title, string message, int time)
	{
		m_id = id;
		m_title = title;
		m_message = message;
		m_time = time;
	}

	public int Id { get { return m_id; } }
	public string Title { get { return m_title; } }
	public string Message { get { return m_message; } }
	/// <summary>Seconds from scheduling until the notification fires.</summary>
	public int Time { get { return m_time; } }

	public void ShowIfAppIsForeground(bool show) { }
	public void SetIconName(string iconName) { }
	public void SetLargeIcon(string largeIcon) { }
}
