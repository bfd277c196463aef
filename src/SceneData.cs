/*
 * Lazily created singleton that holds the current run's score, pickups, water and distance.
 */
using UnityEngine;

public class SceneData
{
    private static SceneData instance;
    public static SceneData Instance{
        get{
            if(instance == null){
                instance = new SceneData();
            }
            return instance;
        }
    }

    public const float DEFAULT_WATER = 100;

    public int score;
    public int coins;
    public int whistles;
    private float water_;
    public float water{
        get{return water_;}
        // Water is clamped to 0–100: adding 30 to 90 stores 100, and subtracting past zero stores
        // 0.
        set{water_ = Mathf.Clamp(value, 0, DEFAULT_WATER);}
    }
    public bool isRelived;
    public int reliveCount;
    public float distance;

    public void Clear()
    {
        score = 0;
        coins = 0;
        whistles = 0;
        water = DEFAULT_WATER;
        isRelived = false;
        reliveCount = 0;
        distance = 0;
    }

    public void Reset()
    {
        // After a relive the run continues: only water refills and the relive count rises.
        // Otherwise every counter is cleared.
        if (isRelived)
        {
            isRelived = false;
            water = DEFAULT_WATER;
            reliveCount++;
        }
        else
        {
            Clear();
        }
    }
}
