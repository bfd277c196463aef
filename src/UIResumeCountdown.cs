/*
 * Counts down 3, 2, 1 on a label with a tick sound at each step and an end sound after 1, with
 * isPlaying true while the count runs. Play starts the coroutine, and isVisable toggles the object
 * only when the value changes.
 */
using UnityEngine;
using System.Collections;

public class UIResumeCountdown : MonoBehaviour
{
    public UIIntLabel label;
    public AudioClip soundClip;
    public AudioClip endClip;
    private bool isVisable_;
    private bool isPlaying_;

    public bool isPlaying
    {
        get { return isPlaying_; }
        private set { isPlaying_ = value; }
    }

    public bool isVisable
    {
        get { return isVisable_; }
        set
        {
            if (isVisable_ != value)
            {
                isVisable_ = value;
                gameObject.SetActive(value);
            }
        }
    }

    public void Play()
    {
        StartCoroutine(DoPlay());
    }

    private IEnumerator DoPlay()
    {
        UnityTimer timer = new UnityTimer(true);
        label.number = 3;
        isPlaying = true;

        yield return null;

        float t = 0;

        while (true)
        {
            t += timer.deltaTime;
            // Every 0.6 seconds the count moves on: 3 to 2, 2 to 1, then the end sound, about 1.8
            // seconds in all.
            if (t >= 0.6f)
            {
                // Subtracting 0.6 instead of resetting to zero keeps the leftover time, so the
                // timing does not drift.
                t -= 0.6f;
                if (label.number == 1)
                {
                    AudioManager.Play(AudioType.Effect, endClip);
                    break;
                }

                label.number -= 1;
                AudioManager.Play(AudioType.Effect, soundClip);
            }
            yield return null;
        }

        isPlaying = false;
    }
}
