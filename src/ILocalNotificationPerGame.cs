/*
 * Per-game hooks for local notifications: a check against JSON conditions, message text, the
 * country code and two config sources.
 */
using SimpleJSON;

public interface ILocalNotificationPerGame
{
    bool IsNotificationAllowed(JSONNode conditionsNode);
    string GetRealMessage(string msg);
    string GetCountryCode();
    string GetJsonStringFromPlayfab();
    string GetDataFromGTM();
}
