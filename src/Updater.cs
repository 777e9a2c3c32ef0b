/*
 * Persistent singleton that rebroadcasts Update, FixedUpdate and LateUpdate as static events, so
 * code that is not a component can subscribe to per-frame calls.
 */
using UnityEngine;

public class Updater : MonoBehaviour
{
    #region Events
    public delegate void OnUpdate();
    public static event OnUpdate onUpdate;

    public delegate void OnFixedUpdate();
    public static event OnFixedUpdate onFixedUpdate;

    public delegate void OnLateUpdate();
    public static event OnLateUpdate onLateUpdate;
    #endregion

    #region Singleton
    private static Updater _instance;
    public static Updater Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake at once, which sets _instance before the getter returns
                // it.
                new GameObject("Updater").AddComponent<Updater>();
            }

            return _instance;
        }
    }
    #endregion

    #region MonoMethods
    void Awake()
    {
        _instance = this;
        // Keeps the object, and with it the event calls to subscribers, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // An event with no subscribers is null, so it is checked before each call.
        if (onUpdate != null)
            onUpdate();
    }

    void FixedUpdate()
    {
        if (onFixedUpdate != null)
            onFixedUpdate();
    }

    void LateUpdate()
    {
        if (onLateUpdate != null)
            onLateUpdate();
    }

    void OnDestroy()
    {
        _instance = null;
    }
    #endregion
}
