/*
 * Records analytics events into numbered packs stored in PlayerPrefs and rotates them so
 * EventUploader can send closed packs in order. The packs form a queue from firstPackId up to
 * currentPackId. The pack with currentPackId is the one being filled and is saved after each
 * LogEvent, while each lower id from firstPackId upward waits for upload. A new pack starts when
 * the send interval has passed and the current pack holds events, or when the pack belongs to
 * another session. GetPackToUpload and ConfirmPackUploaded advance firstPackId, delete the stored
 * contents and persist the counter.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using SimpleJSON;

namespace SelbeDor.MicroAnalytics
{
	internal class MicroAnalytics : SingletonPerScene<MicroAnalytics>
	{
		private static string FIRST_PACK_ID = "MICROANALYTICS_FIRST_PACK_ID";
		private static string CURRENT_PACK_ID = "MICROANALYTICS_CURRENT_PACK_ID";
		private static string PACK_CONTENTS_PREFIX = "MICROANALYTICS_PACK_";
		
		private static string USER_ID_KEY = "MICROANALYTICS_USER_ID";
		[SerializeField]
		private bool isDebugMode;

		private int currentPackId;
		private int firstPackId = 1;
		private int eventsBeforeSavingToDisk = 3;
		private EventsPack currentEventsPack;
		
		private DateTime lastTimeEventsSent;

		private string userID;
		private string gameBundleID;
		private string appVersion;
		private string sessionID;

		protected override void Awakened()
		{	
			// On a first run firstPackId is 1 and currentPackId is 0. CreateNewEventsPack below
			// raises currentPackId to 1, so nothing is uploadable until a rotation or the next
			// launch makes it 2 and pack 1 becomes the oldest waiting pack.
			firstPackId = PlayerPrefs.GetInt(FIRST_PACK_ID, 1);
			currentPackId = PlayerPrefs.GetInt(CURRENT_PACK_ID, 0);

			gameBundleID = Application.identifier;
			appVersion = Application.version;
			sessionID = System.Guid.NewGuid().ToString();
			lastTimeEventsSent = System.DateTime.UtcNow;
			
			// Debug mode uses a fixed user id without storing it. Otherwise the stored id is
			// reused, and an empty one is replaced by CommonMethods.GetUserID and saved.
			userID = isDebugMode ? "ANDROID_TEST_USER" : PlayerPrefs.GetString(USER_ID_KEY, string.Empty);
			if(userID.Equals(string.Empty) || null == userID)
			{
				userID = CommonMethods.GetUserID();
				PlayerPrefs.SetString(USER_ID_KEY, userID);
			}
			
			CreateNewEventsPack();
		}	

		void Update()
		{
			// PushAllEvents does nothing for an empty pack, so while no events arrive this check
			// keeps passing each frame without rotating.
			if(IsTimeToPushEvents() || currentEventsPack.SessionId != sessionID) PushAllEvents();
		}

		private bool IsTimeToPushEvents()
		{
			return (DateTime.UtcNow - lastTimeEventsSent).TotalSeconds >= new ParameterCustomizer().MicroAnalyticsSendTimeSpan;
		}

		/// <summary>
		/// Resets the send timer, opens a pack under the next id, and persists that id together
		/// with the new, still empty pack contents.
		/// </summary>
		private void CreateNewEventsPack()
		{
			lastTimeEventsSent = DateTime.UtcNow;
			currentEventsPack = new EventsPack(userID, gameBundleID, appVersion, sessionID);
			currentPackId++;
			
			PlayerPrefs.SetInt(CURRENT_PACK_ID, currentPackId);
			Save();
		}

		#region ★Export Methods★
		// Constructor methods
		private static Event CreateEvent(string category, string action, string label)
		{
			// Every CreateEvent overload appends to the current pack through the singleton
			// instance but does not save; the public LogEvent methods save afterwards.
			Event eventObj = SingletonPerScene<MicroAnalytics>.Instance.CreateEventImpl();
			eventObj.Add("category", category);
			eventObj.Add("action", action);
			eventObj.Add("label", label);
			return eventObj;
		}

		private static Event CreateEvent(string category, string action, string label, Dictionary<string,object> dictionary)
		{
			Event eventObj = CreateEvent(category, action, label);
			if(dictionary != null)
			{
				foreach (var item in dictionary)
				{
					eventObj.Add(item.Key, item.Value);
				}	 
			}
			return eventObj;
		}

		private static Event CreateEvent(string category, string action, string label, float value, Dictionary<string,object> dictionary)
		{
			Event eventObj = CreateEvent(category, action, label, dictionary);
			// value is added after the label and the dictionary entries, so it replaces any
			// dictionary entry that is also named value.
			eventObj.Add("value", value);
			return eventObj;
		}

		// Logger methods
		public static void LogEvent(string category, string action, string label, Dictionary<string,object> dictionary = null)
		{
			CreateEvent(category, action, label, dictionary);

			// それから保存する。
			SingletonPerScene<MicroAnalytics>.Instance.Save();
		}

		public static void LogEvent(string category, string action, string label, float value, Dictionary<string,object> dictionary = null)
		{
			CreateEvent(category, action, label, value, dictionary);
			
			// それから保存する。
			SingletonPerScene<MicroAnalytics>.Instance.Save();
		}

		public static void LogEvent(string category, string action, Dictionary<string,object> dictionary = null)
		{
			CreateEvent(category, action, dictionary);
			
			// それから保存する。
			SingletonPerScene<MicroAnalytics>.Instance.Save();
		}
		private static Event CreateEvent(string category, string action, Dictionary<string,object> dictionary)
		{
			Event eventObj = CreateEvent(category, action);
			if(dictionary != null)
			{
				foreach (var item in dictionary)
				{
					eventObj.Add(item.Key, item.Value);
				}	 
			}
			return eventObj;
		}

		private static Event CreateEvent(string category, string action)
		{
			Event eventObj = SingletonPerScene<MicroAnalytics>.Instance.CreateEventImpl();
			eventObj.Add("category", category);
			eventObj.Add("action", action);
			return eventObj;
		}

		/// <summary>
		/// Closing the current pack makes it eligible for GetPackToUpload. A missing or empty pack
		/// is kept, so no empty pack is queued.
		/// </summary>
		public static void PushAllEvents()
		{
			if(null == SingletonPerScene<MicroAnalytics>.Instance.currentEventsPack || SingletonPerScene<MicroAnalytics>.Instance.currentEventsPack.Length == 0) return;
			// パックを変更する。
			SingletonPerScene<MicroAnalytics>.Instance.CreateNewEventsPack();
		}
		#endregion

		#region Utility Methods
		private Event CreateEventImpl()
		{
			// 現在のパックにイベントを追加する。
			return currentEventsPack.CreateEvent();
		}

		public void Save()
		{
			// Overwrites the stored JSON for the current id, so the stored copy matches the
			// in-memory pack as of this call.
			PlayerPrefs.SetString(PACK_CONTENTS_PREFIX + currentPackId, currentEventsPack.GetJSON());
		}

		/// <summary>
		/// Only ids below currentPackId are offered, so the pack being filled is never uploaded. An
		/// empty or unparsable stored pack is dropped immediately and null is returned, and the
		/// uploader tries the next id on its following pass.
		/// </summary>
		public EventsPack GetPackToUpload()
		{
			// 発行対象のPackが存在するかどうか
			if(firstPackId < currentPackId)
			{
				// 発行する。
				string contentStr = PlayerPrefs.GetString(PACK_CONTENTS_PREFIX + firstPackId,string.Empty);
				EventsPack returnPack = new EventsPack(contentStr);
				if(returnPack.Length > 0) return returnPack;
				else 
				{
					firstPackId++;
					PlayerPrefs.SetInt(FIRST_PACK_ID, firstPackId);
					PlayerPrefs.DeleteKey(PACK_CONTENTS_PREFIX + (firstPackId - 1));
					return null;
				}
			}
			else return null;
		}

		public int GetNumberOfWaitingPacks()
		{
			// For example, firstPackId 2 and currentPackId 5 give 3 closed packs waiting.
			return currentPackId - firstPackId;
		}

		public void ConfirmPackUploaded()
		{
			// Drops the oldest waiting pack; when no pack is waiting it does nothing.
			if(firstPackId < currentPackId)
			{
				string contentStr = PlayerPrefs.GetString(PACK_CONTENTS_PREFIX + firstPackId,string.Empty);
				Debug.Log(contentStr);

				firstPackId++;
				PlayerPrefs.SetInt(FIRST_PACK_ID, firstPackId);
				PlayerPrefs.DeleteKey(PACK_CONTENTS_PREFIX + (firstPackId - 1));
			}
		}

		

		#endregion
	}

	internal class Event : JSONClass
	{
		public Event()
		{
			this["eventTime"] = System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
		}

		public Event Add(string key, object value)
		{
			// Booleans are stored as lowercase true or false. Every other value is stored as its
			// ToString text, so numbers also end up as JSON strings.
			if(value.GetType() == typeof(bool)){
				this[key] = ((bool)value) ? "true" : "false";
			}else{
				this[key] = value.ToString();
			}
			return this;
		}
	}
}
