/*
 * Blinks a renderer and loops a warning sound while the scene's water is below warningLimit.
 * Update starts StartWarning when the water drops under the limit. It clears isWarning once the
 * water rises above the limit, which ends the coroutine's loop. SetSceneData has to be called
 * before the first Update.
 */
using UnityEngine;
using System.Collections;

public class WaterWarning : MonoBehaviour
{
	public Renderer warningRenderer;
	public AudioClip warningClip;
	public float warningLimit = 10f;
	public float interval = 0.1f;

	private SceneData sceneData;
	private bool isWarning;
	private AudioManager.Player soundPlayer;

	void Start()
	{
		soundPlayer = AudioManager.Alloc();
		soundPlayer.type = AudioType.Effect;
		soundPlayer.loop = true;
	}

	void OnDestroy()
	{
		AudioManager.Free(soundPlayer);
	}

	public void SetSceneData(SceneData data)
	{
		sceneData = data;
	}

	public void Stop()
	{
		// Disabling the component halts Update, so the warning can't restart after Stop.
		enabled = false;
		StopAllCoroutines();
		warningRenderer.enabled = false;
		soundPlayer.Stop();
	}
	
	void Update()
	{
		// Water exactly at the limit changes neither state.
		if (isWarning) {
			if (sceneData.water > warningLimit) {
				isWarning = false;
			}
		} else {
			if (sceneData.water < warningLimit) {
				StopAllCoroutines();
				StartCoroutine(StartWarning());
			}
		}
	}

	IEnumerator StartWarning()
	{
		isWarning = true;
		soundPlayer.Play(warningClip);
		// Blinks the renderer every interval seconds until Update clears isWarning, then hides it
		// and stops the looping sound.
		while (isWarning) {
			yield return new WaitForSeconds(interval);
			warningRenderer.enabled = !warningRenderer.enabled;
		}
		warningRenderer.enabled = false;
		soundPlayer.Stop();
	}
}
