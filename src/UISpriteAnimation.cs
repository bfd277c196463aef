/*
 * Plays a frame-by-frame sprite animation by renaming a UISprite from a prefix and a two-digit
 * index. Play fixes the start time and clip length, and Update then derives the frame from elapsed
 * time alone, so frames are skipped rather than delayed when frames run long. Autoplay can be put
 * off by delay seconds through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixel2D;
public class UISpriteAnimation : MonoBehaviour
{
	public UISprite sprite;
    [SerializeField]
    bool autoPlay = false ;

	public string prefix = string.Empty ;
	public int startIndex;
	public int endIndex;
	public float timePerPic ;
	public int frameRate;
	public bool isLoop;
	public float delay ;

	int pos = 0 ;
	bool isPause = false ;
	bool isPlaying;
	float startTime;
	float clipLength;

	void Start()
	{
        if (autoPlay)
        {
            if (delay > 0)
            {
                StartCoroutine(DelayStart());
            }
            else
            {
                Play();
            }
        }
	}

    IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(delay);
        Play();
    }

    public void Play()
    {
        if (!isPlaying)
        {
            if (timePerPic != 0)
            {
                // When timePerPic is set it overrides frameRate, rounded up: 0.25 gives 4 frames a
                // second.
                frameRate = Mathf.CeilToInt(1 / timePerPic);
            }

            if(sprite == null )
            {
                sprite = GetComponent<UISprite>();
            }
            isPlaying = true;
            isPause = false;
            startTime = Time.time;
            clipLength = CalcClipLength();
            // -1 matches no index, so the first Update always assigns a sprite name.
            pos = -1 ;
        }
    }
	void SetTexture(int idx)
	{
        if (pos != idx)
        {
            pos = idx;
            // The index is padded to two digits: prefix "run" and index 3 give "run03".
            sprite.spriteName = string.Format("{0}{1:00}", prefix, idx);
        }
	}

	int CalcTextureIndex(float curTime)
	{
		// With frameRate 4 and startIndex 0, 1.3 seconds elapsed gives floor(5.2) = frame 5.
		return Mathf.FloorToInt((curTime - startTime) * frameRate) + startIndex;
	}

	float CalcClipLength()
	{
		// Frames are inclusive at both ends: indices 0 to 7 at 4 frames a second last 2 seconds.
		return (endIndex + 1 - startIndex) / (float) frameRate;
	}

	void Update()
	{
		if (isPlaying)
		{
			float curTime = Time.time;
			if (curTime - startTime >= clipLength)
			{
				if (isLoop)
				{
					// Whole clip lengths are dropped from the elapsed time: 4.5 seconds into a
					// 2-second clip becomes 0.5, which is frame 2 at rate 4.
					while (curTime - startTime >= clipLength)
					{
						startTime += clipLength;
					}
					SetTexture(CalcTextureIndex(curTime));
				}
				else
				{
					// A finished one-shot keeps showing the last frame it set.
					isPlaying = false;
				}
			}
			else
			{
				SetTexture(CalcTextureIndex(curTime));
			}
		}
	}

	public void Stop()
	{
		isPause = false;
		if (!isPlaying)
		{
			return;
		}
		isPlaying = false;
	}

	public void Pause()
	{
		if (isPause)
		{
			return;
		}
		isPause = true;
		isPlaying = false;
	}

	public void Resume()
	{
		if (!isPause)
		{
			return;
		}
		isPause = false;
		isPlaying = true;
	}

	public bool IsPlaying()
	{
		return isPlaying;
	}
}
