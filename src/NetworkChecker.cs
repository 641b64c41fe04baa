/*
 * Reports whether the device has any network route, read fresh from Unity on each access.
 */
using UnityEngine;

public class NetworkChecker : SingletonPerScene<NetworkChecker>
{
    public bool p_isConnectedToInternet { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
}
