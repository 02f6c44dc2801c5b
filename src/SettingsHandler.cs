using UnityEngine;

/// <summary>
/// Stores the music and sound effect volumes (0 to 100) and the vibration switch in PlayerPrefs,
/// and applies the volumes to SoundsManager.
/// </summary>
public class SettingsHandler : MonoBehaviour
{
    #region Singleton
    public static SettingsHandler Instance;

    private void Awake()
    {
        Instance = this;
    }
    #endregion Singleton

    public void UpdateMusicSettings(int Value)
    {
        PlayerPrefs.SetInt("gamesound", Value);
        SoundsManager.Instance.SetMusicVolume(Value / 100f);
    }

    public void UpdateSFXSettings(int Value)
    {
        PlayerPrefs.SetInt("gamesfx", Value);
        SoundsManager.Instance.SFXVolume = Value / 100f;
    }

    /// <summary>
    /// Flips vibration between 1 (on) and 0 (off); a missing key counts as on.
    /// </summary>
    public void ToggleVibrations()
    {
        PlayerPrefs.SetInt("vibrate", (PlayerPrefs.GetInt("vibrate", 1) == 0) ? 1 : 0);
    }
}
