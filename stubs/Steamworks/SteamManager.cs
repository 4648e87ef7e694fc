// Stand-in for the Steam client (Steamworks.NET API): SteamManager, the running client's behaviour that delivers callbacks each frame.
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    /// <summary>True from this behaviour's Awake until it is destroyed, unless the setting
    /// STEAM_RUNNING is 0: then the client is not running and it stays false.</summary>
    public static bool Initialized
    {
        get { return instance != null; }
    }

    private void Awake()
    {
        if (Environment.GetEnvironmentVariable("STEAM_RUNNING") != "0")
        {
            instance = this;
        }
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
