using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// SettingsMenu manages UI events of manipulating volume sliders
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    #region SerializeFields

    /// <summary>
    /// Decibel range the sliders map onto; -80 also matches the silence value in NormToDecibel.
    /// </summary>
    [SerializeField] float _minVolume = -80;
    [SerializeField] float _maxVolume = 5;
    [SerializeField] Slider _masterSlider;
    [SerializeField] Slider _bgmSlider;
    [SerializeField] Slider _sfxSlider;

    #endregion

    #region Fields

    AudioMixer _audioMixer;

    /// <summary>
    /// Mixer values read when the menu opens; they are written back if the menu closes without
    /// Apply.
    /// </summary>
    float _prevMasterVolume;
    float _prevBGMVolume;
    float _prevSFXVolume;

    // Used to determine if we should restore slider values
    bool _madeChanges;
    bool _appliedChanges;

    #endregion

    #region Implementation

    /// <summary>
    /// Flags are reset on every open, so each visit to the menu is kept or discarded on its own.
    /// </summary>
    private void OnEnable()
    {
        _appliedChanges = false;
        _madeChanges = false;
        _audioMixer = AudioManager.Instance?.Mixer;

        if (_audioMixer != null)
        {
            InitSettingsMenu();
        }
        else
        {
            Debug.Log("AudioManager needs to run Start() before you enable the settings menu. " +
                      "Please disable the Settings menu in the editor before starting the game");
        }
    }

    private void OnDisable()
    {
        // Changes are rolled back only if a slider moved and Apply was not pressed.
        if(!_appliedChanges && _madeChanges)
        {
            RestoreVolumeSliderValues();
        }
        _appliedChanges = false;
        _madeChanges = false;
    }

    /// <summary>
    /// Initializes the settings menu to read from mixer settings
    /// </summary>
    public void InitSettingsMenu()
    {
        // Setting slider values may fire the slider callbacks, which mark _madeChanges; OnEnable
        // clears the flag before this call, not after.
        _audioMixer.GetFloat("MasterVolume", out var masterVolume);
        _audioMixer.GetFloat("BGMVolume", out var bgmVolume);
        _audioMixer.GetFloat("SFXVolume", out var sfxVolume);

        _masterSlider.value = DecibelToNorm(masterVolume);
        _bgmSlider.value = DecibelToNorm(bgmVolume);
        _sfxSlider.value = DecibelToNorm(sfxVolume);

        // Kept in decibels so a restore writes back the exact mixer value.
        _prevMasterVolume = masterVolume;
        _prevBGMVolume = bgmVolume;
        _prevSFXVolume = sfxVolume;
    }

    /// <summary>
    /// Restores volume sliders, occurs after disabling settings menu to discard changes.
    /// </summary>
    public void RestoreVolumeSliderValues()
    {
        // Only the mixer is restored; the sliders are read from it again on the next OnEnable.
        _audioMixer.SetFloat("MasterVolume", _prevMasterVolume);
        _audioMixer.SetFloat("BGMVolume", _prevBGMVolume);
        _audioMixer.SetFloat("SFXVolume", _prevSFXVolume);
    }

    public void ApplyChanges()
    {
        _appliedChanges = true;
        AudioManager.Instance.SaveMixerPrefs();
    }

    /// <summary>
    /// Normalized volume that goes from 0 to 1 to decibel with range [_minVolume, _maxVolume] 
    /// </summary>
    float NormToDecibel(float normValue)
    {
        // Near-zero values are treated as silence
        if (normValue < 0.001f) { return -80f; }

        // With -80 and 5 the range is 85 dB; 0.5 gives 0.5*85-80 = -37.5 dB.
        return (normValue * (_maxVolume - _minVolume)) + _minVolume;
    }

    /// <summary>
    /// Decibel volume with range [_minVolume, _maxVolume] to normalized value that goes from 0 to 1
    /// </summary>
    float DecibelToNorm(float decibelValue)
    {
        // Inverse of NormToDecibel; -37.5 dB gives (42.5)/85 = 0.5. A value outside the range
        // gives a result outside 0..1.
        return (decibelValue - _minVolume)/(_maxVolume - _minVolume);
    }

    public void SetMasterSlider(float value)
    {
        // Values outside 0..1 are logged and ignored, and the mixer is left unchanged.
        if (value > 1 || value < 0) { Debug.LogError("volume slider set above 1 or below 0, it is set to " + value); return; }
        _audioMixer.SetFloat("MasterVolume", NormToDecibel(value));

        _madeChanges = true;
    }

    public void SetBGMSlider(float value)
    {
        if (value > 1 || value < 0) { Debug.LogError("volume slider set above 1 or below 0, it is set to " + value); return; }
        _audioMixer.SetFloat("BGMVolume", NormToDecibel(value));
        _madeChanges = true;
    }

    public void SetSFXSlider(float value)
    {
        if(value > 1 || value < 0) { Debug.LogError("volume slider set above 1 or below 0, it is set to " + value); return; }
        _audioMixer.SetFloat("SFXVolume", NormToDecibel(value));
        _madeChanges = true;
    }

    #endregion
}
