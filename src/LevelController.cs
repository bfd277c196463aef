/*
 * Keeps one persistent activator object following the player role's z, so that level-group
 * triggers can detect it, and picks and spawns the groups those triggers ask for. The instance is
 * built on first access from a Resources prefab and survives scene loads. Init must run before a
 * type 0 load, because level selection reads the coins in sceneData. LoadGroup returns an iterator
 * that the caller runs as a coroutine, and the spawned group is set on the result only when that
 * iterator ends. lastGroupID is shared by all picks, so two consecutive picks never return the
 * same id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class LevelController : MonoBehaviour
{
    private static LevelController instance;

    public GameObject activator;

    //Level
    public int coinsPerLevel;
    /// <summary>
    /// Inclusive id range: ranges[0] holds the lead groups, and each later entry is one coin level.
    /// </summary>
    [Serializable]
    public class LevelGroupRange
    {
        public int start;
        public int end;
    }
    public LevelGroupRange[] ranges;

    private Transform roleTrans;

    /// <summary>
    /// -1 lets the first pick take any id in its range.
    /// </summary>
    private int lastGroupID = -1;

    public static LevelController Instance {
        get {
            if (instance == null) {
                CreateInstance();
            }
            return instance;
        }
    }

    static void CreateInstance()
    {
        // The prefab must carry a LevelController component, otherwise instance stays null.
        GameObject tmpl = (GameObject)Resources.Load ("LevelController", typeof(GameObject));
        GameObject go = Utility.Instantiate<GameObject> (tmpl);
        go.name = "_LevelController";
        DontDestroyOnLoad (go);
        instance = go.GetComponent<LevelController>();
    }

    void Awake ()
    {
        // Cached once because IsActivator compares against it on every trigger event and Update
        // moves it every frame.
        activatorCollider = activator.collider;
        activatorRigid = activator.rigidbody;
    }

    public void Init (SceneData sceneData, Role role)
    {
        this.sceneData = sceneData;
        SetRole (role);
    }

    SceneData sceneData;

    public void SetRole (Role role)
    {
        if (role == null) {
            roleTrans = null;
            activator.SetActive (false);
        } else {
            roleTrans = role.transform;
            // Snapped to the role before being enabled, so it does not turn on at a stale spot.
            activator.transform.position = roleTrans.position;
            activator.SetActive (true);
        }
    }

    public void Release ()
    {
        SetRole (null);
    }

    //MARK: - Level
    public LevelGroupRecord GetActiveRecord (float distance)
    {
        // Returns the first active record whose [enter, exit) span holds the distance, or null.
        LevelGroupRecord[] records = FindObjectsOfType (typeof(LevelGroupRecord)) as LevelGroupRecord[];
        foreach (LevelGroupRecord record in records) {
            if (record.Contains (distance)) {
                return record;
            }
        }

        return null;
    }

    Collider activatorCollider;

    public bool IsActivator (Collider c)
    {
        return c == activatorCollider;
    }

    Rigidbody activatorRigid;

    public AsyncResult LoadGroup (int typeID)
    {
        AsyncResult r = new AsyncResult ();
        // The iterator is not started here; the caller must run r.iter and read r.group after it
        // ends.
        r.iter = StartLoadGroup (typeID, r);
        return r;
    }

    IEnumerator StartLoadGroup (int typeID, AsyncResult r)
    {
        int id = SelectGroup (typeID);
        // These waits use scaled time, so they stall while Time.timeScale is 0.
        yield return new WaitForSeconds  (UnityEngine.Random.Range (0f, 0.2f));
        GameObject group = LevelGroupFactory.Create (id, Vector3.zero, Quaternion.identity);
        yield return new WaitForSeconds  (0.1f);
        group.SetActive (true);
        r.group = group;
    }

    int SelectGroup (int typeID)
    {
        if (typeID == -1) {
            return SelectLeadGroup ();
        } else if (typeID == 0) {
            // Example: coinsPerLevel 100, coins 750, 4 ranges: 750/100 = 7, 7 % 3 = 1, so
            // ranges[2] is used; levels cycle through ranges[1..Length-1] and skip the lead range.
            int level = sceneData.coins / coinsPerLevel;
            level %= ranges.Length - 1;
            return SelectGroupByLevel (level);
        } else {
            throw new ArgumentException (string.Format("Unknown typeID: {0}!", typeID));
        }
    }

    int SelectLeadGroup ()
    {
        return SelectGroup (ranges [0]);
    }

    int SelectGroupByLevel (int level)
    {
        return SelectGroup (ranges [level + 1]);
    }

    int SelectGroup (LevelGroupRange range)
    {
        int id;
        do {
            // Random.Range excludes its int upper bound, so the +1 makes end inclusive; the draw
            // repeats while it equals the previous id.
            id = UnityEngine.Random.Range (range.start, range.end + 1);
        } while (id == lastGroupID);
        lastGroupID = id;
        return id;
    }

    void Update ()
    {
        if (roleTrans != null) {
            UpdateActivatorPosition (roleTrans.position.z);
        }
    }

    void UpdateActivatorPosition (float roleZ)
    {
        // Only z follows the role; x and y keep the activator's own values.
        Vector3 pos = activatorRigid.position;
        pos.z = roleZ;
        activatorRigid.MovePosition (pos);
    }

    //sub-types
    public class AsyncResult
    {
        public IEnumerator iter;
        /// <summary>
        /// Null until iter has run to its end.
        /// </summary>
        public GameObject group;
    }
}
