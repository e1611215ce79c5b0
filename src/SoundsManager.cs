/*
 * Registers itself as the shared instance on Awake and plays clips as one-shots on its object's
 * AudioSource, so sounds overlap rather than cut each other off.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds, each once, on its AudioSource.
/// </summary>
public class SoundsManager : MonoBehaviour {
    public static SoundsManager Instance;

    public AudioClip CannonCharge;
    public AudioClip PerfectShotSound;
    public AudioClip CannonExplosionPerfect;
    public AudioClip CannonExplosion;
    public AudioClip BallBounce;
    public AudioClip ButtonClick;

    private AudioSource _audioSource;

    private void Awake() {
        Instance = this;
        _audioSource = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip) {
        // Plays at full volume.
        Play(clip, 1.0f);
    }

    public void Play(AudioClip clip, float volume) {
        _audioSource.PlayOneShot(clip, volume);
    }
}
