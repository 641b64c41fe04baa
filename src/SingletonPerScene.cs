/*
 * Base for scene singletons: the first Awake for a TInstance stores it in a static field that
 * Instance returns, and any later copy only logs an error.
 */
using UnityEngine;

public abstract class SingletonPerScene<TInstance> : MonoBehaviour where TInstance : MonoBehaviour {
    protected SingletonPerScene() {
        // Nothing, but public would work too.
    }

    static TInstance _instance;
    public static TInstance Instance {
        get {
            return _instance;
        }
    }



    public void Awake() {
        if (_instance != null) {
            Debug.LogError("Trying to create second instance of " + name);
            return;
        }

        if (!(this is TInstance)) {
            Debug.LogError("Error type");
        }

        _instance = gameObject.GetComponent<TInstance>();
        Awakened();
    }

    /// <summary>
    /// Subclasses put setup here; it runs only for the instance that registered.
    /// </summary>
    protected virtual void Awakened() { }
}
