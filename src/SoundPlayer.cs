using UnityEngine;

public enum ESound {
	ButtonClick = 0
}

// Plays the game's sounds: clips[(int)sound] through the AudioSource.
public class SoundPlayer : MonoBehaviour {
	
	public static SoundPlayer Instance { get; private set; }
	
	public AudioSource source;
	public AudioClip[] clips;
	
	void Awake() {
		Instance = this;
	}
	
	public void Play(ESound _sound) {
		source.PlayOneShot(clips[(int)_sound]);
	}
}
