using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

namespace SoldaRio.Internal
{
	public class ExternalDataParser
	{
		private const int SECOND = 1;
		private const int MINUTE = 60;
		private const int HOUR = 3600;
		private const int DAY = 86400;

		private List<NotificationInfo> notificationInfos;
		private ScheduledNotification scheduledNotification;
		private ILocalNotificationPerGame gameConcreteInterface;

		public ExternalDataParser(string countryCode, string jsonStrFromPlayfab, string dataFromGtm, ILocalNotificationPerGame gameInterface)
		{
			notificationInfos = new List<NotificationInfo>();
			gameConcreteInterface = gameInterface;

			if(string.IsNullOrEmpty(jsonStrFromPlayfab) || string.IsNullOrEmpty(dataFromGtm) || string.IsNullOrEmpty(countryCode))
			{
				Debug.LogWarning("Parse problem1 : " + string.IsNullOrEmpty(jsonStrFromPlayfab) + " : " + string.IsNullOrEmpty(dataFromGtm) + string.IsNullOrEmpty(countryCode));
				return; // failure
			}

			JSONNode cachedPlayfabJson = JSON.Parse(jsonStrFromPlayfab);

			var notificationListSplit = dataFromGtm.Split(';');
			foreach(string notificationListString in notificationListSplit)
			{
				var idAndOffsetsDay = notificationListString.Split('-');
				if(idAndOffsetsDay.Length != 2) 
				{
					Debug.LogWarning("Parse problem2");
					continue;
				}
				NotificationInfo notifInfo = CreateInfoForParams(countryCode, idAndOffsetsDay[0], idAndOffsetsDay[1], cachedPlayfabJson);

				if(notifInfo != null)
				{
					notificationInfos.Add(notifInfo);
				}
			}

			scheduledNotification = CreateScheduledNotification(countryCode, cachedPlayfabJson);
		}

		public List<NotificationInfo> GetNotificationList()
		{
			return notificationInfos;
		}

		public ScheduledNotification GetScheduledNotification()
		{
			return scheduledNotification;
		}

		private ScheduledNotification CreateScheduledNotification(string countryCode, JSONNode jsonNode)
		{
			string os = string.Empty;
			#if UNITY_IPHONE
			os = "ios";
			#elif UNITY_ANDROID
			os = "android";
			#endif
			JSONNode schedJson = null;
			if(jsonNode["scheduled_" + countryCode.ToUpper()] != null)
			{
				schedJson = jsonNode["scheduled_" + countryCode.ToUpper()];
			}
			else if(jsonNode["scheduled"] != null)
			{
				schedJson = jsonNode["scheduled"];
			}
			if(schedJson != null)
			{
				if(schedJson["unique_key"] != null && schedJson["timestamp"] != null && schedJson["appid_" + os] != null && schedJson["title_" + os] != null && schedJson["message_" + os] != null)
				{
					return new ScheduledNotification()
					{
						uniqueKey = schedJson["unique_key"].Value,
						timestamp = schedJson["timestamp"].AsInt,
						appId = schedJson["appid_" + os].Value,
						title = schedJson["title_" + os].Value,
						message = schedJson["message_" + os].Value
					};
				}
			}
			return null;
		}

		private NotificationInfo CreateInfoForParams(string countryCode, string notificationId, string timeModifierString, JSONNode cachedPlayfabJson)
		{
			string keyAndPair = null;

			if(cachedPlayfabJson[notificationId + "_" + countryCode.ToUpper()] != null) keyAndPair = notificationId + "_" + countryCode.ToUpper(); 
			else if(cachedPlayfabJson[notificationId] != null) keyAndPair = notificationId; 
			else Debug.LogWarning("Pair Not Found for " + notificationId + " result " +  (string)cachedPlayfabJson[notificationId + "_" + countryCode.ToUpper()] + " : " +  (string)cachedPlayfabJson["n1"] + " pure json " + cachedPlayfabJson.ToString());
			
			if(keyAndPair != null)
			{
				NotificationInfo notifInfo = jsonToInfo(cachedPlayfabJson[keyAndPair], cachedPlayfabJson[notificationId + "_conditions"], timeModifierString);
				if(notifInfo != null)
				{
					return notifInfo;
				}
			}
			return null;
		}

		private NotificationInfo jsonToInfo(JSONNode jsonNode, JSONNode jsonConditions, string timeModifierString)
		{
			NotificationInfo info = new NotificationInfo();

			float floatMultiplier;
			if(!float.TryParse(timeModifierString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatMultiplier))
			{
				Debug.LogWarning("Cannot Parse float");
				return null;
			}
			info.time = (int)(floatMultiplier * DAY);

			info.useSound = jsonNode["sound_off"] == null || jsonNode["sound_off"].AsBool == false;

			if(gameConcreteInterface.IsNotificationAllowed(jsonConditions))
			{
				info.message = jsonNode["message"] != null ? gameConcreteInterface.GetRealMessage(jsonNode["message"].Value) : string.Empty;
				info.title = jsonNode["title"] != null ? jsonNode["title"].Value : string.Empty;
				
			}
			else if(jsonNode["message_else"] != null)
			{
				if(jsonNode["title_else"] != null)
				{
					info.title = jsonNode["title_else"].Value;
				}
				else
				{
					info.title = jsonNode["title"] != null ? jsonNode["title"].Value : string.Empty;
				}
				info.message = gameConcreteInterface.GetRealMessage(jsonNode["message_else"].Value);
			}
			else return null;

			return info;
		}

		public class NotificationInfo
		{
			public int time;
			public string title;
			public string message;
			public bool useSound;
		}

		public class ScheduledNotification
		{
			public string uniqueKey;
			public int timestamp;
			public string appId;
			public string title;
			public string message;
		}
	}
}
