/*
 * A checkbox for game sound that starts checked when the saved sound volume is above zero. Each
 * click stores and applies an effect volume of 1 or 0 and a background volume of 0.5 or 0.
 */
using UnityEngine;

public class UISoundButton : MonoBehaviour
{
	public UICheckBox audioButton;

	void Start()
	{
		audioButton.onClick += OnAudioButton;
		audioButton.isChecked = GameData.Instance.soundVolume > 0;
	}

	void OnAudioButton(object sender, object args)
	{
		var btn = sender as UICheckBox;

		float value = btn.isChecked ? 1 : 0;
		GameData.Instance.soundVolume = value;
		AudioManager.effectVolume = value;

		value = btn.isChecked ? 0.5f : 0;
		GameData.Instance.musicVolume = value;
		AudioManager.backgroundVolume = value;
	}
}
