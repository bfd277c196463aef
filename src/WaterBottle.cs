/*
 * Pickup that adds its water amount to the player, removes itself and plays its clip.
 */
using UnityEngine;

public class WaterBottle : Props
{
	public float water;
	public AudioClip soundClip;

	protected override void OnGet(Player p)
	{
		p.AddWater(water);
		Destroy(gameObject);
		AudioManager.Play(AudioType.Effect, soundClip);
	}
}
