/*
 * Yes/no dialog. Init stores the callback and wires both buttons, and Show activates the dialog.
 * Yes, No or the Escape key passes true or false to the callback and destroys the dialog, so Init
 * must run before any input.
 */
using UnityEngine;
using System;

public class ConfirmDialog : MonoBehaviour
{
	public UIButton yesButton;
	public UIButton noButton;

	System.Action<bool> action;

	public void Init(System.Action<bool> action)
	{
		this.action = action;
		yesButton.onClick += OnYes;
		noButton.onClick += OnNo;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	void OnYes(object sender, object args)
	{
		action(true);
		Destroy(gameObject);
	}

	void OnNo(object sender, object args)
	{
		action(false);
		Destroy(gameObject);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			action(false);
			Destroy(gameObject);
		}
	}
}
