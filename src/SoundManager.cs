using UnityEngine;

/// <summary>
/// Plays the menu's event sounds; a looping source on the same object carries the background loop.
/// </summary>
public class SoundManager : MonoBehaviour {

    public static SoundManager Instance;

    void Awake() {
        Instance = this;
    }

    public void playEventSound(AudioClip clip) {
        foreach (AudioSource source in GetComponents<AudioSource>()) {
            if (!source.loop) {
                source.PlayOneShot(clip);
                return;
            }
        }
    }

    public void StopLoop() {
        foreach (AudioSource source in GetComponents<AudioSource>()) {
            if (source.loop) source.Stop();
        }
    }
}
