// Stand-in for the Unity engine (not rebuilt): Application and its enums (language, reachability).
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese, English,
        French, German, Korean,
        Polish, Spanish,
        Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static SystemLanguage? s_language;

        // From CultureInfo.CurrentUICulture; the host may set it.
        public static SystemLanguage systemLanguage
        {
            get { return s_language ?? (s_language = Detect()).Value; }
            set { s_language = value; }
        }
        /// <summary>
        /// identifier and version are fixed strings and isEditor is always false. Unity reports the
        /// built app's own settings and whether it runs in the editor.
        /// </summary>
        public static string identifier { get { return "com.company.example"; } }
        public static string version { get { return "1.0"; } }
        public static bool isEditor { get { return false; } }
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

        /// <summary>
        /// OpenURL only logs the address, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); Host.QuitRequested = true; }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name, LoadSceneMode.Single); }

        static SystemLanguage Detect()
        {
            try
            {
                var ci = CultureInfo.CurrentUICulture;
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
