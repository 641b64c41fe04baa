// Plain stand-in for the PlayFab client SDK (the game's server, not rebuilt): title data is answered on the next frame from PlayFab/TitleData.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Debug.Log("PlayFab: GetTitleData" + (request.Keys == null ? string.Empty : " " + string.Join(", ", request.Keys)));
			string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "TitleData.json");
			PlayFabAnswers.Queue(() =>
			{
				Dictionary<string, string> data;
				try
				{
					data = ReadTitleData(path, request.Keys);
				}
				catch (Exception e)
				{
					Debug.Log("PlayFab: GetTitleData failed: " + e.Message);
					if (errorCallback != null)
						errorCallback(new PlayFabError { ErrorMessage = e.Message });
					return;
				}
				if (resultCallback != null)
					resultCallback(new GetTitleDataResult { Data = data });
			});
		}

		// No keys (or an empty list) asks for every key; keys missing from the file are left out.
		private static Dictionary<string, string> ReadTitleData(string path, List<string> keys)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty property in document.RootElement.EnumerateObject())
				{
					if (keys != null && keys.Count > 0 && !keys.Contains(property.Name))
						continue;
					data[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
				}
			}
			return data;
		}
	}

	public class PlayFabError
	{
		public string ErrorMessage;
	}

	// Runs queued answers on the next frame, from a hidden object that survives scene loads.
	internal class PlayFabAnswers : MonoBehaviour
	{
		private static PlayFabAnswers s_runner;
		private readonly Queue<Action> m_answers = new Queue<Action>();

		internal static void Queue(Action answer)
		{
			if (s_runner == null)
			{
				GameObject runner = new GameObject("PlayFabAnswers");
				DontDestroyOnLoad(runner);
				s_runner = runner.AddComponent<PlayFabAnswers>();
			}
			s_runner.m_answers.Enqueue(answer);
		}

		void Update()
		{
			int count = m_answers.Count;
			for (int i = 0; i < count; i++)
				m_answers.Dequeue().Invoke();
		}
	}
}
