/*
 * Creates or returns the one GameManager from a prefab loaded from Resources, registers it as the
 * singleton and caches the manager components found on its object or children. Those managers are
 * exposed through static properties that return null until an instance exists. Init is guarded by
 * a flag, so the call from InstantiateGameManager and the one from Awake only do the work once.
 */
using UnityEngine;
using Twitchy;

/// <summary>
/// do not Init with every scene.
/// Init once in Bootstrap load
/// </summary>
public class GameManager : TwitchySingleton <GameManager>
{
    private DLCManager _dlcManager;
    /// <summary>
    /// Each of these static accessors checks instance first, so callers get null rather than an
    /// exception before the GameManager exists.
    /// </summary>
    public static DLCManager DLCManager
    {
        get
        {
            if (instance != null) return instance._dlcManager;
            return null;
        }
    }

    private ResourcesManager _resourcesManager;
    public static ResourcesManager ResourcesManager
    {
        get
        {
            if (instance != null) return instance._resourcesManager;
            return null;
        }
    }

    private PlayerDataManager _playerDataManager;
    public static PlayerDataManager PlayerDataManager
    {
        get
        {
            if (instance != null) return instance._playerDataManager;
            return null;
        }
    }

    private GameLocalSaveManager _localSaveManager;
    public static GameLocalSaveManager LocalSaveManager
    {
        get
        {
            if (instance != null) return instance._localSaveManager;
            return null;
        }
    }

    public static GameManager InstantiateGameManager()
    {
        //check singleton
        if(instance != null)
        {
            // An existing instance is returned without loading the prefab again, so repeated calls
            // never create a second GameManager.
            return instance;
        }

        //instantiate game manager
        var src = Resources.Load<GameObject>("GameManager");
        var t_go = Object.Instantiate(src) as GameObject;
        var t_gm = t_go.GetComponent<GameManager>();
        // If the prefab is active, Unity has already run Awake and therefore Init during
        // Instantiate, and this call returns at once through the flag.
        t_gm.Init();
     
        return t_gm;
    }

    private bool _initialized = false;
    public void Init()
    {
        if (_initialized)
            return;

        // The flag is set before the work, so a repeat call returns even if a lookup below throws.
        _initialized = true;

        EstablishTwitchySingleton(this);
        // GetComponentInChildren searches this object and its children, and a component that isn't
        // found leaves its field and static property null.
        _resourcesManager = gameObject.GetComponentInChildren<ResourcesManager>();
        _playerDataManager = gameObject.GetComponentInChildren<PlayerDataManager>();
        _dlcManager = gameObject.GetComponentInChildren<DLCManager>();
        _localSaveManager = gameObject.GetComponentInChildren<GameLocalSaveManager>();
    }

    protected void Awake()
    {
        Init();
    }

    private void HandleStart(int taskCount)
    {
    }

    private void HandleProgress(int task, float progress)
    {
    }

    private void HandleError(int task, string error)
    {
    }

    private void HandleComplete()
    {
    }

}
