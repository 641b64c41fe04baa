using System;

/// <summary>
/// Owns the leaderboard and saved-games service and turns its sign-in into the static events.
/// </summary>
public class RankingCloudAdapter : SingletonPerScene<RankingCloudAdapter>
{
    public static Action<bool> OnScoreNeedSync;
    public static Action<bool> OnAuthenticationChanged;
    public static Action<bool> OnSaveInitialized;

    public GooglePlayGamesCloud p_rankingInstance { get; private set; }
    public ISavedGames p_saveGameInstance { get { return p_rankingInstance; } }

    protected override void Awakened()
    {
        p_rankingInstance = new GooglePlayGamesCloud();
        p_rankingInstance.OnAuthenticated += OnAuthenticated;
    }

    void OnAuthenticated(bool isAuthenticated)
    {
        if (OnAuthenticationChanged != null)
            OnAuthenticationChanged(isAuthenticated);

        if (OnSaveInitialized != null)
            OnSaveInitialized(isAuthenticated);

        // Scores are pushed to the boards on every sign-in.
        if (isAuthenticated && OnScoreNeedSync != null)
            OnScoreNeedSync(true);
    }

    void OnDestroy()
    {
        // Drops handlers of this scene so they do not outlive it.
        OnScoreNeedSync = null;
        OnAuthenticationChanged = null;
        OnSaveInitialized = null;
    }
}
