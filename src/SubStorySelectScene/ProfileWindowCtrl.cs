/*
 * Shows a character profile image. Open(systemName) loads the "<systemName>_chara_profiles" bundle
 * from the cache folder into profileImage, then opens the window whether or not the load worked.
 * Going back closes it, unhides the scenario window and opens window 4 with argument 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using torretroLib;
using multi;

namespace SubStorySelectScene {
    public class ProfileWindowCtrl : WindowCtrl {
        [SerializeField]
        private Image profileImage;

        /// <summary>
        /// Set by Open(string) and read again by Close, which passes it to
        /// LoadAsset.AssetBundleFile.Unload.
        /// </summary>
        private string sysName = null;
        public override int id
        {
            get
            {
                return 5;
            }
        }


        public override void Open() {
            base.Open();
        }

        public void Open(string systemName) {
            sysName = systemName;
            StartCoroutine(openProfile());
        }

        IEnumerator openProfile() {
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + sysName + "_chara_profiles")) {
                yield return www;
                AssetBundle bundle = www.assetBundle;
                if (bundle != null) {
                    profileImage.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", sysName + "_chara_profiles"));
                    bundle.Unload(false);//AssetBundle本体のメモリを解放する
                } else {
                    Debug.LogError("ProfileWindowCtrl: ");
                    print("Fail to Load: " + sysName + "_chara_profiles");
                }
            }
            // Runs after the load finishes, so the window only appears once the sprite is set or
            // the load has failed.
            Open();
        }

        public override void Close() {

            base.Close();
            LoadAsset.AssetBundleFile.Unload(sysName);
        }

        public void OnTapBack() {
            Close();
            WindowsManager.Instance.CtrlDic[1].Hide(false);
            WindowsManager.Instance.CtrlDic[4].Open(1);
        }
    }
}
