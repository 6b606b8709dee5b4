using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API with the scene and delivers its callbacks every frame.
/// </summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; private set; }

    private void Awake()
    {
        Initialized = SteamAPI.Init();
    }

    private void Update()
    {
        if (Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }
}
