/*
 * Marks a stretch of track between an enter trigger and an exit trigger and handles one level
 * group for it. When the activator crosses the enter trigger, a group of typeID is loaded through
 * LevelController and placed at this object's transform. Crossing the exit trigger destroys the
 * group, the exit trigger and the record itself. The enter and exit distances are the triggers'
 * world z, read once in Init, which runs from Awake or from whichever property is read first.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelGroupRecord : MonoBehaviour {
        public int typeID;

        public GameObject enterTrigger;
        public GameObject exitTrigger;

        bool inited;
        GameObject groupObject;

        /// <summary>
        /// Read once at Init; moving the triggers later does not change these values.
        /// </summary>
        float enterDistance_;
        float exitDistance_;

        public float enterDistance {
                get {
                        if (!inited) { Init (); }
                        return enterDistance_;
                }
        }
        public float exitDistance {
                get {
                        if (!inited) { Init (); }
                        return exitDistance_;
                }
        }

        public bool Contains (float distance) {
                // Half-open span: a distance equal to exitDistance lies outside this record.
                return distance >= enterDistance && distance < exitDistance;
	}

        void Awake () {
                if (!inited) { Init (); }
        }

        void Init () {
                // Init can be reached from Awake or from the properties; the flag stops the
                // trigger components from being added twice.
                if (inited) { return; }
                inited = true;

                SetupTrigger (enterTrigger, OnEnter, null);
                SetupTrigger (exitTrigger, null, OnExit);

                enterDistance_ = enterTrigger.transform.position.z;
                exitDistance_ = exitTrigger.transform.position.z;
        }

        void SetupTrigger (GameObject go, EventHandler enterCb, EventHandler exitCb) {
                var trigger = go.AddComponent<LevelGroupTrigger> ();
                trigger.Init (enterCb, exitCb);
        }

        void OnEnter (object sender, object args) {
                StartCoroutine (StartLoad ());
                // The enter trigger is removed after firing, so the group loads once.
                Destroy (sender as UnityEngine.Object);
        }

        IEnumerator StartLoad () {
                LevelController.AsyncResult r = LevelController.Instance.LoadGroup (typeID);
                yield return StartCoroutine (r.iter);
                groupObject = r.group;
                // Unity's null check skips placement when the load gave no object or the object is
                // already destroyed.
                if (groupObject) {
                        var dst = groupObject.transform;
                        var src = transform;

                        dst.position = src.position;
                        dst.rotation = src.rotation;
                }
        }

	void OnExit (object sender, object args) {
                if (groupObject) {
                        Destroy (groupObject);
                }

                Destroy (sender as UnityEngine.Object);
                // The enter trigger was destroyed earlier, so this removes what is left of the
                // record.
                Destroy (gameObject);
        }
}
