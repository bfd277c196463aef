/*
 * Hides its own panel when its back button is clicked.
 */
using UnityEngine;

public class AboutPanel : MonoBehaviour
{
	public UIButton backButton;

	void Awake()
	{
		backButton.onClick += OnBack;
	}

	void OnBack(object sender, object args)
	{
		gameObject.SetActive(false);
	}
}
