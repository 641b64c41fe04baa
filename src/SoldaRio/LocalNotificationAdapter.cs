/*
 * Schedules Android local notifications when the app pauses or escape is pressed, and cancels them
 * at startup and on resume. Notification texts and timing come from ExternalDataParser, fed by the
 * ILocalNotificationPerGame component on the same GameObject, and nothing is scheduled once Remove
 * Ads is owned. A one-off promoted reminder is scheduled after the regular notifications, and its
 * app id, unique key and notification id are kept in PlayerPrefs. When the app is launched from
 * that reminder, TryToLaunchStore opens the store page and marks its key as fired, so the reminder
 * is not scheduled again.
 */
using SoldaRio.Internal;
using SA.Common.Pattern;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoldaRio
{
	public class LocalNotificationAdapter : SingletonPerScene<LocalNotificationAdapter>
	{
		private const string NOTIF_APPID_PREFSKEY = "NOTIF_LAUNCH_APPID";
		private const string NOTIF_NOTIFICATIONID_PREFSKEY = "NOTIF_LAUNCH_NOTIFICATIONID";
		private const string NOTIF_UNIQUEID_PREFSKEY = "NOTIF_LAUNCH_UNIQUEID";
		/// <summary>
		/// Unique key of the promoted reminder that last launched the app; a reminder with a
		/// matching key is not scheduled again.
		/// </summary>
		private const string NOTIF_LAST_FIRED_UNIQUEID_PREFSKEY = "NOTIF_LAUNCH_FIREDUNIQUEID";

		private ILocalNotificationPerGame gameInterface;

		void Awake()
		{
			base.Awake();
			// Finds any component on this GameObject that implements the interface.
			gameInterface = GetComponent(typeof(ILocalNotificationPerGame)) as ILocalNotificationPerGame;
			if(gameInterface == null)
			{
				for(int i = 0; i < 10; ++i) Debug.LogError("ILocalNotificationPerGame Not Found");
			}

			// Pending notifications are cleared at startup and are only scheduled again on the
			// next pause or escape press.
			Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();

			InputManager.OnEscapePressed += () =>
			{
				UpdateNotification();
			};
		}

		void Start ()
		{
			// The handler is attached before the launch id is requested, so the reply reaches
			// TryToLaunchStore.
			Singleton<AndroidNotificationManager>.Instance.OnNotificationIdLoaded += (notificationId) =>
			{
				TryToLaunchStore(notificationId);
			};
			
			Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();
		}
		
		void TryToLaunchStore(int notificationId)
		{
			Debug.Log("App Launched by notification with id : " + notificationId);
			if(PlayerPrefs.HasKey(NOTIF_APPID_PREFSKEY) && PlayerPrefs.HasKey(NOTIF_NOTIFICATIONID_PREFSKEY) && PlayerPrefs.HasKey(NOTIF_UNIQUEID_PREFSKEY))
			{
				// Only the id stored for the promoted reminder opens the store; launches from
				// regular notifications are just logged.
				if(notificationId == PlayerPrefs.GetInt(NOTIF_NOTIFICATIONID_PREFSKEY, /*cannot be*/-123))
				{
					PlayerPrefs.SetString(NOTIF_LAST_FIRED_UNIQUEID_PREFSKEY, PlayerPrefs.GetString(NOTIF_UNIQUEID_PREFSKEY));
					Application.OpenURL("market://details?id=" + PlayerPrefs.GetString(NOTIF_APPID_PREFSKEY));
				}
			}
		}

		public void Bridge_OnApplicationPause(bool pausing)
		{
			if(pausing) UpdateNotification();
			else Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
		}

		private void UpdateNotification()
		{
			Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
			// The promoted reminder's id is stored again below only while it is scheduled.
			PlayerPrefs.DeleteKey(NOTIF_NOTIFICATIONID_PREFSKEY);

			if(ProductManager.instance.GetProductInfo("Remove Ads").amount == 0)
			{ // 広告外しをしていない場合ののみ通知を出す
				ExternalDataParser parser = new ExternalDataParser
														(	gameInterface.GetCountryCode(), 
															gameInterface.GetJsonStringFromPlayfab(), 
															gameInterface.GetDataFromGTM(),
															gameInterface	);

				List<ExternalDataParser.NotificationInfo> notifInfoList = parser.GetNotificationList();
				
				// Regular notifications get ids 0, 1, 2 and so on. After the loop, idIterator
				// equals their count and becomes the promoted reminder's id, so three regular
				// notifications leave id 3.
				int idIterator = 0;
				notifInfoList.ForEach((ExternalDataParser.NotificationInfo notification) =>
				                          {
					ScheduleNotification(idIterator, notification.title, notification.message, notification.time, notification.useSound);
					idIterator++;
				});

				ExternalDataParser.ScheduledNotification schedNotif = parser.GetScheduledNotification();
				// A reminder whose unique key already launched the app is skipped.
				if(schedNotif != null && !PlayerPrefs.GetString(NOTIF_LAST_FIRED_UNIQUEID_PREFSKEY).Equals(schedNotif.uniqueKey))
				{
					// Seconds since the Unix epoch. A reminder whose timestamp has already passed
					// fires 60 seconds from now instead.
					int nowTimestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
					int afterFromNow = schedNotif.timestamp - nowTimestamp;
					if(afterFromNow < 0)
						afterFromNow = 60;
					PlayerPrefs.SetString(NOTIF_APPID_PREFSKEY, schedNotif.appId);
					PlayerPrefs.SetString(NOTIF_UNIQUEID_PREFSKEY, schedNotif.uniqueKey);
					PlayerPrefs.SetInt(NOTIF_NOTIFICATIONID_PREFSKEY, idIterator);
					ScheduleNotification(idIterator, schedNotif.title, schedNotif.message, afterFromNow, true);
				}
			}
		}

		/// <summary>
		/// Each notification is shown even while the app is in the foreground and uses the
		/// notif_small and notif_large icons.
		/// </summary>
		private void ScheduleNotification(int index, string title, string message, int time, bool useSound)
		{
			if(Debug.isDebugBuild) Debug.LogWarning("ScheduledNotification " + index + " : " + message + " : " + time + " : " + useSound);

			AndroidNotificationBuilder builder = new AndroidNotificationBuilder(index, title, message, time);
			builder.ShowIfAppIsForeground(true);
			builder.SetIconName("notif_small");
			builder.SetLargeIcon("notif_large");
			Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(builder);
		}
	}
}
