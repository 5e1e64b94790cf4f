/*
 * Routes game audio through a Unity AudioMixer: it restores saved master, music and effect volumes
 * from PlayerPrefs, keeps one looping background track playing at a time, and plays effects on
 * their own sources. Sounds named by the GlobalSound enum are found through a dictionary that
 * Start fills from the inspector list, so the global play methods only find them after Start has
 * run. Awake sets the static Instance. SFXInstance clones a source under a parent and plays it
 * back through that Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;

/// <summary>
/// A value with no entry in the inspector list makes the global play methods log an error and play
/// nothing.
/// </summary>
public enum GlobalSound
{
    PlaceHolder,
    PlayerDie,
    PlayerHurt,
    EnemyHurt,
    ButtonClick,
    LevelUp,
    CompleteObjective,
    LaserSFX,
    CrystalStopFire,
    DefenseFailure,
    LaunchOrb,
    GrabOrb,
    ReturnOrb,
    MenuGoBack,
    MenuSwap,
    PickWeapon
}

[Serializable]
public struct SoundMap
{
    public GlobalSound sound;
    public AudioSource source;
}


public class AudioManager : MonoBehaviour
{

    public AudioMixer Mixer;
    public AudioMixerGroup Master, BGM, SFX;

    [SerializeField] private AudioSource _defaultMusic,
        _placeHolderSFX;
    
    [SerializeField] List<SoundMap> _globalSoundsList = new();
    Dictionary<GlobalSound, AudioSource> _globalSoundDict = new();

    /// <summary>
    /// Each Awake overwrites this, so callers use whichever AudioManager woke last.
    /// </summary>
    public static AudioManager Instance { get; private set; }
    AudioSource _currentBGM;
    
    public void Awake()
    {
        Instance = this;
    }
    
    public void Start()
    {
        // Only the master key is checked; the other two are read too, and GetFloat returns 0 for a
        // missing key.
        if (PlayerPrefs.HasKey("MasterVolume"))
        {
            float masterVol = PlayerPrefs.GetFloat("MasterVolume");
            float BGMVol = PlayerPrefs.GetFloat("BGMVolume");
            float SFXVol = PlayerPrefs.GetFloat("SFXVolume");
            
            Debug.Log(masterVol + " " + BGMVol + " " + SFXVol);

            // SetFloat returns false when the mixer has no exposed parameter with this name.
            if (!Mixer.SetFloat("MasterVolume", masterVol))
            {
                Debug.Log("Failed to set MasterVolume");
            }
            
            if (!Mixer.SetFloat("BGMVolume", PlayerPrefs.GetFloat("BGMVolume")))
            {
                Debug.Log("Failed to set BGMVolume");
            }
            
            if (!Mixer.SetFloat("SFXVolume", PlayerPrefs.GetFloat("SFXVolume")))
            {
                Debug.Log("Failed to set SFXVolume");
            }
            
            // The values are read back from the mixer so the log shows what it actually holds.
            Mixer.GetFloat("MasterVolume", out masterVol);
            Mixer.GetFloat("BGMVolume", out BGMVol);
            Mixer.GetFloat("SFXVolume", out SFXVol);
            
            Debug.Log(masterVol + " " + BGMVol + " " + SFXVol);
        }
        else
        {
            Debug.Log("No PlayerPrefs set, using default values");
        }
                
        // The default music starts before the dictionary is filled.
        SetBGM(_defaultMusic);
        
        foreach (var sound in _globalSoundsList)
        {
            // If two entries share a sound, the later one wins.
            _globalSoundDict[sound.sound] = sound.source;
        }
    }
    
    /// <summary>
    /// Uses the same three keys that Start reads back.
    /// </summary>
    public void SaveMixerPrefs()
    {
        Mixer.GetFloat("MasterVolume", out var masterVol);
        PlayerPrefs.SetFloat("MasterVolume", masterVol);

        Mixer.GetFloat("BGMVolume", out var BGMVol);
        PlayerPrefs.SetFloat("BGMVolume", BGMVol);

        Mixer.GetFloat("SFXVolume", out var SFXVol);
        PlayerPrefs.SetFloat("SFXVolume", SFXVol);
        Debug.Log("saved prefs " + masterVol + " " + BGMVol + " " + SFXVol);

    }
    
    public void SetBGM(AudioSource audioSource, float startTime = 0, float? volume = null)
    {
        // The new source is configured first, then the previous track is stopped. Passing the
        // current source again stops it and replays it from startTime.
        audioSource.outputAudioMixerGroup = BGM;
        audioSource.loop = true;
        audioSource.time = startTime;
        // A null volume keeps the source's existing volume.
        if (volume is not null) audioSource.volume = (float)volume;
        
        // A Unity object tests false when it is null or destroyed.
        if (_currentBGM)
        {
            _currentBGM.Stop();
        }
        _currentBGM = audioSource;
        audioSource.Play();
    }

    /// <summary>
    /// Other sounds keep playing; only this source restarts from startTime.
    /// </summary>
    public void PlaySFX(AudioSource audioSource, float startTime = 0, float? volume = null, bool loop = false)
    {
        audioSource.outputAudioMixerGroup = SFX;
        audioSource.loop = loop;
        audioSource.time = startTime;
        if (volume is not null) audioSource.volume = (float)volume;

        audioSource.Play();
    }
    
    public void PlayGlobalSFX(GlobalSound sound)
    {
        if (_globalSoundDict.TryGetValue(sound, out var soundToPlay))
        {
            PlaySFX(soundToPlay);
        }
        else
        {
            Debug.LogError("Could not find " + sound);
        }
    }
    
    public void PlayGlobalBGM(GlobalSound sound, float? volume = null)
    {
        if (_globalSoundDict.TryGetValue(sound, out var soundToPlay))
        {
            SetBGM(soundToPlay, 0, volume);
        }
        else
        {
            Debug.LogError("Could not find " + sound);
        }
    }
    
    public SFXInstance SFXInstanceFromGlobal(GlobalSound sound, float? volume = null, Transform parent = null)
    {
        // Clones default to sitting under the manager's own object.
        if (parent == null) parent = transform;
        
        if (_globalSoundDict.TryGetValue(sound, out var soundToPlay))
        {
            // Each call makes a new clone, which the caller then owns.
            return new SFXInstance(soundToPlay, parent);
        }
        else
        {
            Debug.LogError("Could not find " + sound);
            // Callers get null for an unmapped sound and must check for it.
            return null;
        }
    }
    
    public class SFXInstance
    {
        AudioSource _audio;
        float _originalVolume;
        public bool IsPlaying { get { return _audio.isPlaying; } }
        
        public SFXInstance(AudioSource audio, Transform parent)
        {
            this._audio = Instantiate(audio, parent);
            // The clone's starting volume is kept so later plays can scale it.
            _originalVolume = _audio.volume;
        }

        public void PlaySFX(bool loop = false, bool timesOriginalVolume = false, float? volume = null, float startTime = 0)
        {
            // For example, with an original volume of 0.5 and a volume of 0.4, the result is 0.2
            // when timesOriginalVolume is true and 0.4 when it is false. A null volume leaves the
            // clone's volume unchanged.
            var actualVolume = (timesOriginalVolume && volume is not null) ? (_originalVolume * volume) : volume;
            
            AudioManager.Instance.PlaySFX(_audio, startTime, actualVolume, loop);
        }
        
        public void Stop()
        {
            // Clearing loop means a later plain Play on this source won't repeat.
            _audio.loop = false;
            _audio.Stop();
        }
        
        public void StopAndDestroy()
        {
            if (_audio.isPlaying)
            {
                _audio.Stop();
            }
            // Destroys the clone's whole GameObject, not just the AudioSource.
            Destroy(_audio.gameObject);
        }
    }
}
