/*
 * Plays a clip when the object starts. Looping clips get a dedicated AudioManager player, which is
 * freed when this object is destroyed. Non-looping clips go through AudioManager.Play and are not
 * kept by this component.
 */
using UnityEngine;

public class QuickAudioPlayer: MonoBehaviour
{
	public AudioType type;
	public AudioClip clip;
	public float volume = 1;
	public bool loop;
	public float delay;

	AudioManager.Player player;

	void Start() {
		if (loop) {
			player = AudioManager.Alloc();
			player.type = type;
			player.loop = loop;
			player.Play(clip, delay, volume);
		}
		else {
			AudioManager.Play(type, clip, delay, volume);
		}
	}

	void OnDestroy() {
		// Stop player if loop is true.
		if (player != null)
			AudioManager.Free(player);
	}
}
