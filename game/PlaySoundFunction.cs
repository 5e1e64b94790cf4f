/*
 * A callable hook that makes its assigned source the looping background music.
 */
using UnityEngine;

class PlaySoundFunction : MonoBehaviour
{
    public AudioSource Source;
    
    public void Play()
    {
        AudioManager.Instance.SetBGM(Source);
    }
}
