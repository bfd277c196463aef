/*
 * Plays the assigned clip as a sound effect whenever the UIButton on the same object is clicked.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
	public AudioClip soundClip;

	void Awake()
	{
		UIButton b = GetComponent<UIButton>();
		b.onClick += OnClick;
	}

	void OnClick(object sender, object args)
	{
		AudioManager.Play(AudioType.Effect, soundClip);
	}
}
