/*
 * Saved game contract: an authentication flag, the last loaded state, loading with a resolver that
 * takes two strings and returns one, and saving.
 */
using System;

public interface ISavedGames
{
    bool p_IsAuthenticated { get; }
    string p_loadedGamestate { get; set; }
    void StartLoadingSavedGames(Func<string, string, string> resolver);
    void SaveGame(string data);
}
