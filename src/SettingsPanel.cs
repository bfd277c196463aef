/*
 * Settings overlay. The sound and music check boxes start from the saved volumes, and a click
 * writes full or zero volume back to GameData and AudioManager. Clicking the mask hides the panel.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
	public UICheckBox sound;
	public UICheckBox music;
	public UIButton mask;

	public bool isVisable
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	void Start()
	{
		sound.onClick += OnSoundClick;
		music.onClick += OnMusicClick;
		mask.onClick += OnMaskClick;

		sound.isChecked = GameData.Instance.soundVolume > 0.0f;
		music.isChecked = GameData.Instance.musicVolume > 0.0f;
	}
	
	void OnSoundClick(object sender, object args)
	{
		float volume = sound.isChecked ? 1.0f : 0.0f;
		GameData.Instance.soundVolume = volume;
		AudioManager.effectVolume = volume;
	}

	void OnMusicClick(object sender, object args)
	{
		// Music that is on plays at 0.5, while sound effects use 1.0.
		float volume = music.isChecked ? 0.5f : 0.0f;
		GameData.Instance.musicVolume = volume;
		AudioManager.backgroundVolume = volume;
	}

	void OnMaskClick(object sender, object args)
	{
		isVisable = false;
	}
}
