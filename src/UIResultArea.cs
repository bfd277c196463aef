/*
 * Shows the score and coins at the end of a run. Init switches between the normal and new high
 * score labels, showing the crown and playing the label's animation for a new high score. It then
 * starts a count-up that raises both numbers from zero together with a sound and finishes on the
 * exact values.
 */
using UnityEngine;
using System.Collections;

public class UIResultArea : MonoBehaviour
{
    public UISprite normalScoreLabel;
    public UISprite highScoreLabel;
    public UIIntLabel scoreLabel;
    public UIIntLabel coinLabel;
    public UISprite crownSprite;
    public AudioClip soundClip;

    public int score {
        get { return scoreLabel.number; }
        set { scoreLabel.number = value; }
    }

    public int coin {
        get { return coinLabel.number; }
        set { coinLabel.number = value; }
    }

    public void Init(bool isNewHigh, int score, int coin)
    {

        if(isNewHigh)
        {
            normalScoreLabel.gameObject.SetActive(false);
            highScoreLabel.gameObject.SetActive(true);
            crownSprite.gameObject.SetActive(true);

            Animation ani = highScoreLabel.GetComponent<Animation>();
            ani.Play();
        }
        else
        {
            normalScoreLabel.gameObject.SetActive(true);
            highScoreLabel.gameObject.SetActive(false);
            crownSprite.gameObject.SetActive(false);
        }

        StartCoroutine(DoScoreAni(score, coin));
    }

    private IEnumerator DoScoreAni(int score, int coin) {
        this.score = 0;
        this.coin = 0;

        // Both values show zero for one frame before the count-up starts.
        yield return null;
        float t = 0.0f;
        AudioManager.Play(AudioType.Effect, soundClip);
        
        while(true) {
            // t grows by half the elapsed seconds, so it reaches 1 after about two seconds.
            t += Time.deltaTime / 2.0f;
            this.score = Mathf.FloorToInt(score * t);
            this.coin = Mathf.FloorToInt(coin * t);

            // The end depends on the score alone. With a score of 0 this is true on the first
            // pass, so coins jump straight to their final value.
            if(this.score >= score)
            {
                break;
            }

            yield return null;
        }

        // FloorToInt can leave coins short of the total, so both values are set exactly at the
        // end.
        this.score = score;
        this.coin = coin;
    }

}
