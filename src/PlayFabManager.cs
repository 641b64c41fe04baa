using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Fetches the title data and keeps its notification texts for the local notifications.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    public string notificationJSONString;

    public void LoadContent()
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
        {
            string json;
            if (result.Data != null && result.Data.TryGetValue("notifications", out json))
                notificationJSONString = json;
        }, error => Debug.LogWarning("PlayFab title data: " + error.ErrorMessage));
    }
}
