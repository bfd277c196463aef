/*
 * Measures real elapsed time between Update calls, independent of Time.timeScale. The first Update
 * covers the time since construction.
 */
using UnityEngine;

public class RealTimer
{
    private float last;

    private float deltaTime_;
    public float deltaTime
    {
        get { return deltaTime_; }
        private set{ deltaTime_ = value;}
    }

    public RealTimer()
    {
        last = GetTime();
    }

    public void Update()
    {
        float now = GetTime();
        deltaTime = now - last;
        last = now;
    }

    private float GetTime()
    {
        return Time.realtimeSinceStartup;
    }
}
