// Stand-in for the Unity engine (not rebuilt): Application and its enums (language, platform, reachability).
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hugarian = Hungarian
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static SystemLanguage? s_language;

        // From CultureInfo.CurrentUICulture; the host may set it.
        public static SystemLanguage systemLanguage
        {
            get { return s_language ?? (s_language = Detect()).Value; }
            set { s_language = value; }
        }
        public static string identifier { get { return "com.company.example"; } }
        public static string version { get { return "1.0"; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability
        {
            get
            {
                try
                {
                    foreach (var n in NetworkInterface.GetAllNetworkInterfaces())
                        if (n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                            return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                catch (Exception) { }
                return NetworkReachability.NotReachable;
            }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); Host.QuitRequested = true; }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name, LoadSceneMode.Single); }

        static SystemLanguage Detect()
        {
            try
            {
                var ci = CultureInfo.CurrentUICulture;
                if (ci.TwoLetterISOLanguageName == "nb" || ci.TwoLetterISOLanguageName == "nn") return SystemLanguage.Norwegian;
                string english = new CultureInfo(ci.TwoLetterISOLanguageName).EnglishName;
                int cut = english.IndexOf(" (", StringComparison.Ordinal);
                SystemLanguage lang;
                if (Enum.TryParse(cut > 0 ? english.Substring(0, cut) : english, out lang)) return lang;
            }
            catch (Exception) { }
            return SystemLanguage.Unknown;
        }
    }
}

namespace UnityEngine.Assertions { }
