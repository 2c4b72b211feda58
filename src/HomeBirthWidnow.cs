/*
 * Opens a birthday window for one character. Set_WindowActive starts the open animation and sound,
 * and loads the "<id>_birth" sprite from a cached AssetBundle. Set_WindowInActive plays the close
 * animation and then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using torretroLib;
using multi;


//*************************************************
//誕生日演出ウィンドウ
//*************************************************
public class HomeBirthWidnow : MonoBehaviour
{

    public GameObject birthParent;
    public Image charaImg;
    public WindowAnimation win;


    /// <summary>
    /// -1 means no character, and Set_WindowActive then does nothing.
    /// </summary>
    int charaid = -1;

    void Awake()
    {
        win.Init();
        // Runs on every close; Set_WindowInActive adds a destroy listener alongside it.
        win.closeFinish.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }                      

    public void Set_WindowActive(int id)
    {
        charaid = id;
        
        if (charaid == -1)
        {
            return;
        }
        win.gameObject.SetActive(false);

        gameObject.SetActive(true);
        // The sprite loads asynchronously, so it can appear after the open animation has started.
        StartCoroutine(setBirthWindow());

        win.WindowOpenAnimation();
        GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.special);
    }

    public void Set_WindowInActive()
    {
        // Each call adds another listener.
        win.closeFinish.AddListener(() =>
        {
            
            DestroyImmediate(this.gameObject);
        });
        win.WindowCloseAnimation(); 
    }

    public void BirthTap()
    {
        HomeSceneManager.manager.birth_touch();
    }
    IEnumerator setBirthWindow()
    {
        using (var www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + charaid + "_birth"))
        {
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                // The sprite inside the bundle is named like the bundle plus ".png". Unload(false)
                // keeps the sprite alive.
                charaImg.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", charaid + "_birth"));
                bundle.Unload(false);
            }
            else
            {
                Debug.LogError("HomeBirthWindow:");

                print("Fail to Load: " + charaid + "_birth");
            }
        }
    }
}
