using UnityEngine;

/// <summary>
/// Singleton playing the background music and the sound effects from the clips set in the scene.
/// </summary>
public class SoundManager : MonoBehaviour {
	public static SoundManager smg;

	public AudioSource bgmSource;
	public AudioSource seSource;
	public AudioClip[] bgmClip;
	public AudioClip[] seClip;

	void Awake() {
		smg = this;
	}

	public void BGMPlay(int num, bool loop) {
		bgmSource.clip = bgmClip[num];
		bgmSource.loop = loop;
		bgmSource.Play();
	}

	//##再生中のBGMを止めてから再生
	public void BGMStopToPlay(int num, bool loop) {
		bgmSource.Stop();
		BGMPlay(num, loop);
	}

	public void SEPlay(int num, float volume) {
		seSource.PlayOneShot(seClip[num], volume);
	}
}
