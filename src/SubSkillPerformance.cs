/*
 * Plays the cut-in presentation for leader and sub skills. Both entry points set the game state to
 * Skill, load the skill-start sound from Resources, and await the voice clip and character cut-in
 * sprite from cached asset bundles. They then run the matching Execute coroutine, which plays the
 * audio, shows the named plate and cut-in, spawns an optional effect, and fades the curtain in and
 * out. The leader path then restores Playing and calls AfterLeaderPerformance. The sub path shows
 * the skill mask and passes the effect value to the sub skill's Action. skillEffect is shared
 * between the Execute coroutines and fadeFinish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using multi;
using torretroLib;

public class SubSkillPerformance : MonoBehaviour
{
    [SerializeField]
    private GameObject CutinObj;
    public Image CurtainObj;

    private GameScene.Skill.SubSkill _sb;

    public AudioSource AdSource;
    public AudioSource VoiceSource;
    public GameObject SkillEffectPrefab;
    private AudioClip voice;
    public static AudioClip skillStartSe;
    public GameObject SubSkillPlate;
    public GameObject LeaderSkillPlate;

    public static AudioClip[] skillvoice = new AudioClip[4];
    public delegate void AfterPerformance();
    public AfterPerformance AfterLeaderPerformance;
    private GameScene.Skill.Skill s;
    private Sprite cutinSprite;
    private GameObject skillEffect;

    void Awake()
    {
        // The curtain begins hidden and transparent so each fade-in starts from zero alpha.
        CurtainObj.gameObject.SetActive(false);
        CurtainObj.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// リーダースキルの演出を開始する
    /// </summary>
    public IEnumerator LeaderSkillPerformanceStart()
    {
        GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Skill);
        // The leader path always takes its character and voice from entry 0 of
        // StageManager.SubSkill, while the plate shows leaderSkillName.
        string memberName = GameScene.Manager.StageManager.SubSkill[0].charaname;

        //SE設定
        AdSource.clip = (AudioClip)Resources.Load("Audio/se/skill_start", typeof(AudioClip));

        //ボイス設定
        yield return StartCoroutine(setSkillVoiceClip(GameScene.Manager.StageManager.SubSkill[0].waveFile));

        //カットイン設定
        yield return StartCoroutine(setSkillSprite(memberName));

        //演出
        yield return StartCoroutine(ExecuteLeaderSkill(GameScene.Manager.StageManager.leaderSkillName, 0));

        // This runs about two seconds into Execute, while the curtain is still fading out.
        GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Playing);
        // AfterLeaderPerformance must be assigned before this coroutine runs; invoking a null
        // delegate throws.
        AfterLeaderPerformance();
    }

    /// <summary>
    /// サブスキルの演出を開始する
    /// </summary>
    public IEnumerator SubSkillPerformanceStart(GameScene.Skill.SubSkill sb, int id)
    {
        _sb = sb;
        GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Skill);
        // id indexes StageManager.SubSkill for the character, voice file, skill name and efValue.
        string memberName = GameScene.Manager.StageManager.SubSkill[id].charaname;

        //SE設定
        AdSource.clip = (AudioClip)Resources.Load("Audio/se/skill_start", typeof(AudioClip));

        //ボイス設定
        yield return StartCoroutine(setSkillVoiceClip(GameScene.Manager.StageManager.SubSkill[id].waveFile));

        //カットイン設定
        yield return StartCoroutine(setSkillSprite(memberName));

        //演出
        yield return StartCoroutine(ExecuteSubSkill(GameScene.Manager.StageManager.SubSkill[id].subSkillName, id));
        Debug.Log(sb);
        // Unlike the leader path, the state is left at Skill here. The mask appears before Action
        // receives efValue.
        sb.SkillAnimationmanager.GetComponent<GameScene.Skill.ScreenMaskManager>().appear();
        sb.Action(GameScene.Manager.StageManager.SubSkill[id].efValue);
    }

    /// <summary>
    /// サブスキル演出処理
    /// </summary>
    IEnumerator ExecuteSubSkill(string name, int id)
    {
        // AdSource plays the skill-start sound and VoiceSource the bundle voice. If the voice
        // failed to load, VoiceSource keeps whatever clip it already had.
        AdSource.Play();
        VoiceSource.Play();

        SubSkillPlate.SetActive(true);
        LeaderSkillPlate.SetActive(false);
        SubSkillPlate.transform.FindChild("name").GetComponent<Text>().text = name;

        CutinObj.SetActive(true);

        if (SkillEffectPrefab)
        {
            skillEffect = Instantiate(SkillEffectPrefab);
            skillEffect.transform.SetParent(transform, false);
            // As the first sibling, the effect is drawn behind the transform's other UI children.
            skillEffect.transform.SetAsFirstSibling();
            skillEffect.transform.localScale = Vector3.one;
            skillEffect.transform.localPosition = new Vector3(-88, 0, -36);
        }

        CurtainObj.gameObject.SetActive(true);
        CurtainObj.DOFade(0.7f, 1f);
        // The curtain reaches 0.7 after one second and holds for another. The fade-out below is
        // not awaited, so the caller resumes while it runs, and the cut-in hides at once.
        yield return new WaitForSeconds(2f);

        CurtainObj.DOFade(0f, 1f).OnComplete(fadeFinish);
        CutinObj.SetActive(false);
    }

    /// <summary>
    /// リーダースキル演出処理
    /// </summary>
    IEnumerator ExecuteLeaderSkill(string name, int id)
    {
        AdSource.Play();
        VoiceSource.Play();

        SubSkillPlate.SetActive(false);
        LeaderSkillPlate.SetActive(true);
        LeaderSkillPlate.transform.FindChild("name").GetComponent<Text>().text = name;

        CutinObj.SetActive(true);

        if (SkillEffectPrefab)
        {
            skillEffect = Instantiate(SkillEffectPrefab);
            skillEffect.transform.SetParent(transform, false);
            skillEffect.transform.SetAsFirstSibling();
            skillEffect.transform.localScale = Vector3.one;
            skillEffect.transform.localPosition = new Vector3(-88, 0, -36);
        }

        CurtainObj.gameObject.SetActive(true);
        CurtainObj.DOFade(0.7f, 1f);
        yield return new WaitForSeconds(2f);

        CurtainObj.DOFade(0f, 1f).OnComplete(fadeFinish);
        CutinObj.SetActive(false);
    }

    /// <summary>
    /// This runs when the curtain fade-out completes. It destroys the effect most recently stored
    /// in skillEffect and hides the curtain.
    /// </summary>
    private void fadeFinish()
    {
        DestroyImmediate(skillEffect);
        CurtainObj.gameObject.SetActive(false);
    }
    /// <summary>
    /// カットインのクリップをセット
    /// </summary>
    IEnumerator setSkillCutInClip(string name)
    {
        using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + name))
        {
            yield return www;

            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                // The bundle is named after the clip, and the clip inside is looked up as that
                // name plus ".mp3".
                AudioClip clip = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", name));
                bundle.Unload(false);
                AdSource.clip = clip;
            }
            else
            {
                Debug.LogError("SubSkillPerformance: ");
                print("Fail to Load: " + name);
            }
        }
    }

    /// <summary>
    /// スキルボイスのクリップをセット
    /// </summary>
    IEnumerator setSkillVoiceClip(string name)
    {
        using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + name))
        {
            yield return www;

            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                AudioClip clip = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", name));
                // Unload(false) frees the bundle but leaves the loaded clip usable by VoiceSource.
                bundle.Unload(false);
                VoiceSource.clip = clip;
            }
            else
            {
                Debug.LogError("SubSkillPerformance: ");
                print("Fail to Load: " + name);
            }
        }
    }
    /// <summary>
    /// スキルスプライトをセット
    /// </summary>
    IEnumerator setSkillSprite(string memberName)
    {
        // The bundle name is memberName plus "_cutin", and it holds a sprite with the same name
        // plus ".png".
        using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + memberName + "_cutin"))
        {
            yield return www;

            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                cutinSprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", memberName + "_cutin"));
                bundle.Unload(false);
                CutinObj.transform.FindChild("CutInChara").GetComponent<Image>().sprite = cutinSprite;
                // SetNativeSize resizes the Image to the loaded sprite's pixel size.
                CutinObj.transform.FindChild("CutInChara").GetComponent<Image>().SetNativeSize();
            }
            else
            {
                Debug.LogError("SubSkillPerformance: ");
                print("Fail to Load: " + memberName);
            }
        }
    }
}
