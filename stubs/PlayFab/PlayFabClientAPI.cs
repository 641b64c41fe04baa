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
			Debug.Log("PlayFab: GetTitleData");
			string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "TitleData.json");
			PlayFabAnswers.Queue(() =>
			{
				Dictionary<string, string> data;
				try
				{
					data = ReadTitleData(path);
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

		// Every key of the file.
		private static Dictionary<string, string> ReadTitleData(string path)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty property in document.RootElement.EnumerateObject())
				{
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
