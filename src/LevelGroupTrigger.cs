/*
 * Relays trigger enter and exit events to the callbacks given to Init, but only for
 * LevelController's activator collider; a null callback ignores that side. The empty menu path
 * keeps the component out of the Add Component menu, since LevelGroupRecord adds it from code.
 */
using UnityEngine;
using System;

[AddComponentMenu("")]
public class LevelGroupTrigger : MonoBehaviour {
        EventHandler onEnter;
        EventHandler onExit;

        public void Init (EventHandler enterCb, EventHandler exitCb) {
                onEnter = enterCb;
                onExit = exitCb;
        }

        void OnTriggerEnter(Collider c) {
                if (onEnter == null) { return; }

                // Reading Instance here creates the controller if none exists yet.
                if (LevelController.Instance.IsActivator (c)) {
                        EventHandler handler = onEnter;
                        if (handler != null) {
                                handler (this, null);
                        }
                }
        }

        void OnTriggerExit(Collider c) {
                if (onExit == null) { return; }

                if (LevelController.Instance.IsActivator (c)) {
                        EventHandler handler = onExit;
                        if (handler != null) {
                                handler (this, null);
                        }
                }
        }
}
