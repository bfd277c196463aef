using UnityEngine;
using System;
using System.Collections.Generic;

public class Main : MonoBehaviour {
        private static Main instance;

        public static CrabFilter CrabFilter = new CrabFilter ();

        public static Main Instance {
                get {
                        if (instance != null) {
                                return instance;
                        }

                        GameObject go = new GameObject ("Main");
                        go.hideFlags = HideFlags.HideAndDontSave;
                        DontDestroyOnLoad (go);
                        instance = go.AddComponent<Main> ();
                        return instance;
                }
        }

        private bool inited;

        void Awake () {
                Init ();
        }

        public void Init () {
                if (inited) { return; }
                inited = true;

		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", GameConfig.ChannelName);
		Umeng.Analytics.SetLogEnabled (true);

#if !UNITY_EDITOR
                IAPStore.Init ();
#endif
                NetData.Init ();

                SetupInputSystem ();
                SetupVolumes ();

                ImmersiveMode.SetImmersiveMode ();

                CrabFilter.Load ("crab_words");
        }

        void OnApplicationFocus (bool focus) {
                if (focus) {
                        ImmersiveMode.SetImmersiveMode ();
                }
        }

        void OnApplicationPause () {
                SaveDatas ();
        }

        public event EventHandler onQuit;

        void OnApplicationQuit () {
                EventHandler handler = onQuit;
                if (handler != null) {
                        handler (this, EventArgs.Empty);
                }

                SaveDatas ();
                NetData.Release ();
        }

        void SaveDatas () {
                GameData.Instance.Save ();
                PreviewLabs.PlayerPrefs.Flush ();
        }

        void SetupInputSystem () {
                if (Application.platform == RuntimePlatform.Android) {
                        InputSystem.SetInstance (new InputSystemTouch ());
                        
                } else {
                        //UNITY_EDITOR and other
                        InputSystem.SetInstance (new InputSystemKeyboard ());
                }
        }

        void SetupVolumes () {
                var gameData = GameData.Instance;
                AudioManager.backgroundVolume = gameData.musicVolume;
                AudioManager.effectVolume = gameData.soundVolume;
        }

        Dictionary<string, object> dataCache = new Dictionary<string, object> ();

        public void Register (string name, object data) {
                Register (name, data, false);
        }

        public void Register (string name, object data, bool force) {
                if (force) {
                        dataCache[name] = data;
                } else {
                        dataCache.Add (name, data);
                }
        }

        public void Unregister (string name) {
                dataCache.Remove (name);
        }

        public object Get (string name) {
                object obj;
                if (dataCache.TryGetValue (name, out obj)) {
                        return obj;
                }

                return null;
        }

        public void GotoMainUI () {
		UnityEngine.Application.LoadLevel ("main");
	}

	public void GotoMainScene () {
		UnityEngine.Application.LoadLevel ("main_scene");
	}

	public void GotoResultUI () {
		UnityEngine.Application.LoadLevel ("result");
	}

	public void GotoShopUI () {
		UnityEngine.Application.LoadLevel ("shop");
	}

        public void GotoRankListUI () {
                UnityEngine.Application.LoadLevel ("rank_list");
        }
}
