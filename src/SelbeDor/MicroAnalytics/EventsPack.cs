/*
 * Holds one batch of analytics events as a SimpleJSON tree. The root carries the user, game, app
 * version, session and a fresh pack GUID, and eventPack holds the OS and the events array.
 * MicroAnalytics builds packs with the four-argument constructor and persists them through
 * GetJSON. The uploader rebuilds a pack from that text with the string constructor and wraps it in
 * EventsPackRequest, which stamps a UTC sentTime before serialising.
 */
using UnityEngine;
using SimpleJSON;
using System;

namespace SelbeDor.MicroAnalytics
{
	internal class EventsPack 
	{
		private static string USER_ID_KEYWORD = "userId";
		private static string OS_KEYWORD = "operatingSystem";
		private static string GAME_ID_KEYWORD = "gameId";
		private static string APP_VERSION_KEYWORD = "appVersion";
		private static string SESSION_ID = "sessionId";
		private static string GUID_KEYWORD = "eventPackId";
		private static string EVENTS_PACK_KEYWORD = "eventPack";
		private static string EVENTS_KEYWORD = "events";
		private static string VARIANTS_KEYWORD = "variants";

		// Values members
		private JSONNode rootNode = new JSONClass();

		// Constructor just for deserializing
		public EventsPack(string jsonData)
		{		
			// If parsing yields null, the empty JSONClass from the field initializer stays, so
			// Length is 0 and the pack is treated as empty.
			JSONNode node = JSONNode.Parse(jsonData);
			if(node != null) this.rootNode = node;	
		}

		// Constructor for user info
		public EventsPack(string userId, string gameId, string appVersion, string sessionId)
		{
			this.rootNode[USER_ID_KEYWORD] = userId;
			this.rootNode[GAME_ID_KEYWORD] = gameId;
			this.rootNode[APP_VERSION_KEYWORD] = appVersion;
			this.rootNode[SESSION_ID] = sessionId;
			this.rootNode[GUID_KEYWORD] = System.Guid.NewGuid().ToString();
			this.rootNode[EVENTS_PACK_KEYWORD][OS_KEYWORD] =  "Android";
		}

		#region Getters
		public string UserID
		{
			get { return this.rootNode[USER_ID_KEYWORD]; }
		}

		public string GameId
		{
			get { return this.rootNode[GAME_ID_KEYWORD];}
		}
		public string AppVersion
		{
			get { return this.rootNode[APP_VERSION_KEYWORD]; }
		}
		public string SessionId 
		{
			get { return this.rootNode[SESSION_ID]; }
		}

		public string GetJSON()
		{
			return this.rootNode.ToString();
		}
		public JSONNode GetRoot()
		{
			return this.rootNode;
		}
		#endregion

		public int Length
		{
			get { 
				return this.rootNode[EVENTS_PACK_KEYWORD][EVENTS_KEYWORD].AsArray.Count;
			}
		}

		/// <summary>
		/// The new event is appended to eventPack.events and returned, so later Add calls on it
		/// change the pack's tree directly.
		/// </summary>
		public Event CreateEvent()
		{
			Event eventObj = new Event();
			this.rootNode[EVENTS_PACK_KEYWORD][EVENTS_KEYWORD].AsArray.Add(eventObj);
			return eventObj;
		}
	}

	internal class EventsPackRequest
	{
		private static string SENT_TIME_KEYWORD = "sentTime";
		private static string EVENTS_PACK_KEYWORD = "eventPack";

		// Values members
		private JSONNode rootNode = new JSONClass();

		// Request content constructor
		public EventsPackRequest(EventsPack eventsPack)
		{
			// The request holds the pack's own root node, so sentTime is written into that same
			// tree.
			this.rootNode = eventsPack.GetRoot();
			// UTC time with seven fractional-second digits and a literal Z suffix.
			this.rootNode[SENT_TIME_KEYWORD] = System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
		}

		public string GetJSON()
		{
			return this.rootNode.ToString();
		}
	}
}
