using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the menu music and spawns a one-shot AudioSource for every other sound, at the volumes
/// the settings give. Clips are indexed by the sound enums.
/// </summary>
public class SoundsManager : MonoBehaviour
{
    #region Singleton
    public static SoundsManager Instance;

    private void Awake()
    {
        Instance = this;
        MusicVolume = PlayerPrefs.GetInt("gamesound", 100) / 100f;
        SFXVolume = PlayerPrefs.GetInt("gamesfx", 100) / 100f;
    }
    #endregion Singleton

    public enum AppSounds
    {
        ButtonClick
    }

    public enum CarromSounds
    {
        PlayerTurn,
        GameCompleted,
        QueenPocketed,
        StrikerStrike1,
        StrikerStrike2,
        PuckStrike1,
        PuckStrike2
    }

    #region References
    [SerializeField]
    private AudioSource BackgroundSound;
    [SerializeField]
    private AudioClip[] AppSoundClips;
    [SerializeField]
    private AudioClip[] CarromSoundClips;
    #endregion References

    public float MusicVolume { get; private set; }
    public float SFXVolume { get; set; }

    private readonly List<GameObject> SpawnedSounds = new List<GameObject>();

    private void Start()
    {
        StartBackgroundSound();
    }

    public void PlaySound(AppSounds Sound)
    {
        SpawnSound(AppSoundClips[(int)Sound], 1f, 1f);
    }

    public void PlayCarromSound(CarromSounds Sound)
    {
        PlayCarromSound(Sound, 1f, 1f);
    }

    public void PlayCarromSound(CarromSounds Sound, float Volume, float Pitch)
    {
        SpawnSound(CarromSoundClips[(int)Sound], Volume, Pitch);
    }

    private void SpawnSound(AudioClip Clip, float Volume, float Pitch)
    {
        SpawnedSounds.RemoveAll(Spawned => !Spawned);
        AudioSource Source = new GameObject(Clip.name).AddComponent<AudioSource>();
        Source.clip = Clip;
        Source.volume = Mathf.Clamp01(Volume) * SFXVolume;
        Source.pitch = Pitch;
        Source.Play();
        SpawnedSounds.Add(Source.gameObject);
        // The one-shot removes itself once its clip has played.
        Destroy(Source.gameObject, Clip.length);
    }

    public void DestroyAllSpawned()
    {
        foreach (GameObject Spawned in SpawnedSounds)
        {
            if (Spawned)
                Destroy(Spawned);
        }
        SpawnedSounds.Clear();
    }

    public void SetMusicVolume(float Volume)
    {
        MusicVolume = Volume;
        BackgroundSound.volume = Volume;
    }

    public void StartBackgroundSound()
    {
        BackgroundSound.loop = true;
        BackgroundSound.volume = MusicVolume;
        BackgroundSound.Play();
    }

    public void StopBackgroundSound()
    {
        BackgroundSound.Stop();
    }
}
