// Stand-in for the Utage novel engine (namespace Utage): a scenario fetched as text, its pages advance on input, skip and auto; the backlog of the texts read; config values held.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Utage
{
    public static class FileIOManagerBase
    {
        /// <summary>The novel engine's own folders under the platform's cache and data folders.</summary>
        public static string SdkTemporaryCachePath { get { return Path.Combine(Application.temporaryCachePath, "Utage"); } }
        public static string SdkPersistentDataPath { get { return Path.Combine(Application.persistentDataPath, "Utage"); } }
    }

    public class AdvConfig
    {
        public bool IsSkip { get; set; }
        public bool IsAutoBrPage { get; set; }
        public float MessageWindowTransparency { get; set; } = 0.5f;
        public float BgmVolume { get; set; } = 1f;
        public float SeVolume { get; set; } = 1f;
        public float VoiceVolume { get; set; } = 1f;
        public float MessageSpeed { get; set; } = 0.5f;
        public float AutoBrPageSpeed { get; set; } = 0.5f;

        public void ToggleSkip() { IsSkip = !IsSkip; }
    }

    /// <summary>The page on show: one text of the scenario at a time.</summary>
    public class AdvPage : MonoBehaviour
    {
        public UnityEvent<AdvPage> OnChangeText = new UnityEvent<AdvPage>();

        readonly List<string> texts = new List<string>();
        int index = -1;

        public string TextData { get { return index >= 0 && index < texts.Count ? texts[index] : ""; } }
        public bool IsEnd { get { return index >= texts.Count; } }
        /// <summary>The texts shown so far, a line each (the backlog's).</summary>
        internal string ReadTexts { get { return string.Join("\n", texts.GetRange(0, Mathf.Min(index + 1, texts.Count))); } }

        internal void Begin(IEnumerable<string> scenario)
        {
            texts.Clear();
            texts.AddRange(scenario);
            index = -1;
            InputSendMessage();
        }

        /// <summary>An input on the page: the next text is shown.</summary>
        public void InputSendMessage()
        {
            if (IsEnd) return;
            index++;
            Debug.Log(IsEnd ? "[utage] end of scenario" : "[utage] " + TextData);
            OnChangeText.Invoke(this);
        }

        internal override void CloneReset() { OnChangeText = new UnityEvent<AdvPage>(); }
    }

    public class AdvEngine : MonoBehaviour
    {
        public AdvConfig Config { get; } = new AdvConfig();

        /// <summary>Where the scenarios are fetched from: a scenario is a text file named after its label, a page a line.</summary>
        [SerializeField]
        string rootResourceDir;

        AdvPage page;
        public AdvPage Page { get { return page != null ? page : (page = GetComponent<AdvPage>() ?? gameObject.AddComponent<AdvPage>()); } }

        public bool IsEndScenario { get { return Page.IsEnd; } }

        float autoWait;

        /// <summary>Fetches the scenario of the label and starts it at its first page.</summary>
        public void JumpScenario(string label) { StartCoroutine(Load(label)); }

        IEnumerator Load(string label)
        {
            using (WWW www = new WWW(rootResourceDir + label + ".txt"))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error)) { Debug.LogError("[utage] no scenario " + label + ": " + www.error); yield break; }
                autoWait = 0f;
                Page.Begin(www.text.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
            }
        }

        void Update()
        {
            if (Page.IsEnd) return;
            if (Config.IsSkip) { Page.InputSendMessage(); return; }
            if (!Config.IsAutoBrPage) { autoWait = 0f; return; }
            // Auto mode turns the page after a wait: 3 s at speed 0, none at speed 1.
            autoWait += Time.deltaTime;
            if (autoWait < 3f * (1f - Config.AutoBrPageSpeed)) return;
            autoWait = 0f;
            Page.InputSendMessage();
        }
    }

    public class AdvUiManager : MonoBehaviour
    {
        public enum UiStatus { Default, Backlog, HideMessageWindow }

        [SerializeField]
        AdvEngine engine;
        public AdvEngine Engine { get { return engine != null ? engine : (engine = FindObjectOfType<AdvEngine>()); } }

        UiStatus status;
        public UiStatus Status
        {
            get { return status; }
            set { status = value; Debug.Log("[utage] ui " + value); }
        }

        public bool IsShowingMessageWindow { get { return status == UiStatus.Default; } }
    }

    public class AdvUguiManager : AdvUiManager
    {
        public virtual void OnPointerDown(BaseEventData data) { OnPointerDown(data as PointerEventData); }

        /// <summary>The page is told of input through AdvPage.InputSendMessage; the base has nothing more to do.</summary>
        public virtual void OnPointerDown(PointerEventData data) { }
    }

    /// <summary>The message window's backlog: a view of the texts read so far, and its back to the page.</summary>
    public class AdvUguiMessageWindow : MonoBehaviour
    {
        [SerializeField] GameObject backlog;
        [SerializeField] Text backlogText;

        public void OnTapBackLog()
        {
            AdvUiManager ui = FindObjectOfType<AdvUiManager>();
            ui.Status = AdvUiManager.UiStatus.Backlog;
            backlogText.text = ui.Engine.Page.ReadTexts;
            backlog.SetActive(true);
        }

        /// <summary>The backlog's back button: the page takes taps again.</summary>
        public void OnTapBackLogClose()
        {
            backlog.SetActive(false);
            FindObjectOfType<AdvUiManager>().Status = AdvUiManager.UiStatus.Default;
        }
    }

    public class UtageUguiMainGame : MonoBehaviour
    {
        [SerializeField]
        AdvEngine engine;
        public AdvEngine Engine { get { return engine != null ? engine : (engine = FindObjectOfType<AdvEngine>()); } }

        public UnityEvent onClose = new UnityEvent();

        public virtual void Open() { gameObject.SetActive(true); }

        public virtual void Close()
        {
            gameObject.SetActive(false);
            onClose.Invoke();
        }

        public virtual void OnTapAuto(bool isOn) { Engine.Config.IsAutoBrPage = isOn; }

        public virtual void OnTapSkip(bool isOn) { Engine.Config.IsSkip = isOn; }

        /// <summary>The menu's config button: this view gives way to the config view.</summary>
        public UtageUguiConfig config;
        public virtual void OnTapConfig()
        {
            Close();
            config.Open(this);
        }

        internal override void CloneReset() { onClose = new UnityEvent(); }
    }

    public class UtageUguiConfig : MonoBehaviour
    {
        [SerializeField] protected Slider sliderMessageWindowTransparency;
        [SerializeField] protected Slider sliderBgmVolume;
        [SerializeField] protected Slider sliderSeVolume;
        [SerializeField] protected Slider sliderVoiceVolume;
        [SerializeField] protected Slider sliderMessageSpeed;
        [SerializeField] protected Slider sliderAutoBrPageSpeed;

        [SerializeField]
        AdvEngine engine;
        public AdvEngine Engine { get { return engine != null ? engine : (engine = FindObjectOfType<AdvEngine>()); } }
        public AdvConfig Config { get { return Engine.Config; } }

        [SerializeField]
        UtageUguiMainGame mainGame;

        /// <summary>False while the sliders are being filled, so their changes are not written back.</summary>
        protected bool isInit;
        public bool IsInit { get { return isInit; } }

        void OnEnable() { LoadValues(); }

        public virtual void Open(UtageUguiMainGame prevView)
        {
            mainGame = prevView;
            gameObject.SetActive(true);
        }

        protected virtual void LoadValues()
        {
            isInit = false;
            sliderMessageWindowTransparency.value = Config.MessageWindowTransparency;
            sliderBgmVolume.value = Config.BgmVolume;
            sliderSeVolume.value = Config.SeVolume;
            sliderVoiceVolume.value = Config.VoiceVolume;
            sliderMessageSpeed.value = Config.MessageSpeed;
            sliderAutoBrPageSpeed.value = Config.AutoBrPageSpeed;
            isInit = true;
        }

        public virtual float MessageWindowTransparency { set { if (IsInit) Config.MessageWindowTransparency = value; } }
        public float BgmVolume { set { if (IsInit) Config.BgmVolume = value; } }
        public float SeVolume { set { if (IsInit) Config.SeVolume = value; } }
        public float VoiceVolume { set { if (IsInit) Config.VoiceVolume = value; } }
        public float MessageSpeed { set { if (IsInit) Config.MessageSpeed = value; } }
        public float AutoBrPageSpeed { set { if (IsInit) Config.AutoBrPageSpeed = value; } }

        /// <summary>Leaves the config view for the main game view.</summary>
        public virtual void OnTapBack()
        {
            gameObject.SetActive(false);
            if (mainGame != null) mainGame.Open();
        }
    }
}
