/*
 * Shows GameData's coin and whistle counts in two labels, refreshing them at Start and then every
 * frame.
 */
using UnityEngine;

public class UITotalItemBar : MonoBehaviour
{
	public UIIntLabel whistleCountLabel;
	public UIIntLabel coinCountLabel;

	void Start()
	{
		UpdateCounts();
	}

	public void UpdateCounts()
	{
		var data = GameData.Instance;

		coinCountLabel.number = data.coins;
		whistleCountLabel.number = data.whistles;
	}

	void Update()
	{
		UpdateCounts();
	}
}
