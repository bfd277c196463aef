/*
 * Collectible coin: picking it up credits coinCount coins and their score, spawns an effect at a
 * named bone of the role, destroys the coin and plays a sound. An optional animation starts at a
 * set phase and speed.
 */
using UnityEngine;

public class Coin : Props
{
	public GameObject effectPrefab;
    public AudioClip soundClip;
	public Animation ani;
    public int coinCount = 10;
    public float aniStartPos;
	public float aniSpeed = 1;

	protected override void OnInit()
	{
		base.OnInit();

		if (ani != null)
		{
			PlayAnimation();
		}
	}

    protected override void OnGet(Player p)
	{
		p.AddCoins(coinCount);

		p.InstantiateEffect("roro", effectPrefab);

		Destroy(this.gameObject);

        AudioManager.Play(AudioType.Effect, soundClip);
    }

	private void PlayAnimation()
	{
		// Uses the state of the default clip; aniStartPos is a normalized phase, so 0.5 starts the
		// clip halfway through.
		AnimationState state = ani[ani.clip.name];
		state.normalizedTime = aniStartPos;
		state.speed = aniSpeed;

		ani.Play ();
	}

	public override void CopyProperties(SceneObject other)
	{
		Coin obj = other as Coin;

		this.coinCount = obj.coinCount;
		this.aniStartPos = obj.aniStartPos;
		this.aniSpeed = obj.aniSpeed;
	}
}
