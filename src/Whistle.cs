/*
 * Pickup that gives the player count whistles, ten by default, then removes itself and plays its
 * clip.
 */
using UnityEngine;

public class Whistle : Props
{
	public AudioClip soundClip;
	public int count = 10;
	
	protected override void OnGet(Player p)
	{
		p.AddWhistles(count);
		Destroy(gameObject);
		AudioManager.Play(AudioType.Effect, soundClip);
	}
}
