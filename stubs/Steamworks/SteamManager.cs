// Stand-in for the Steam client (Steamworks.NET API): SteamManager, the running client's behaviour that delivers callbacks each frame.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    /// <summary>True from this behaviour's Awake until it is destroyed.</summary>
    public static bool Initialized
    {
        get { return instance != null; }
    }

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        SteamCallbacks.RunQueued();
    }
}
