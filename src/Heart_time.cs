/*
 * Shows a heart recovery countdown in minute and second text fields and keeps it in step with the
 * server. Outside the game scene it posts to the cure API on start, and HeartData stores the heart
 * count, the next cure time and whether the timer should stop. A 0.3-second throttled update turns
 * the time left into a reactive value that redraws the display. Once the countdown ends,
 * ChangeDisplay sets a flag that lets a 5-second throttled stream post again.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using torretroLib;
using SimpleJSON;
using LitJson;
using multi;

public class Heart_time : MonoBehaviour {
    [SerializeField] private Text m;
    [SerializeField] private Text c;
    [SerializeField] private Text s;

    public static int heart_max = 10;
    public static int cure_heart_now;

    PlayerDataManager playerData;

	/// <summary>
	/// 最後に確認した時間
	/// </summary>
	DateTime last_time;
	/// <summary>
	/// 現在どの辺りの時間か
	/// </summary>
	DateTime next_time;
    /// <summary>
    /// 停止フラグ
    /// </summary>
    bool time_stop;
    /// <summary>
    /// 通信フラグ
    /// </summary>
    bool connect_now;
    /// <summary>
    /// 通信フラグ
    /// </summary>
    bool isDoneCureAPI;
    /// <summary>
    /// 時間回復の通信用のステータス
    /// </summary>
    int status;

    private UniRx.ReactiveProperty<int> timeCountProperty = new IntReactiveProperty(0);

    private void Start()
    {
		// 本当はジャンプするとき一回だけ叩くようにしたかったが
		// 初期シーンではスクリプトが化けているので使えない
		if (SingletonMonoBehaviour<SceneLoadManager>.Instance.CurScene != SceneState.Game)
        {
			playerData = SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData;
			ExecuteAPI();
		}

		var updateObservable = this.UpdateAsObservable().Where(_ => status != 99999);
		updateObservable.Where(_ => SingletonMonoBehaviour<SceneLoadManager>.Instance.CurScene != SceneState.Game).ThrottleFirst(System.TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
		{
            // Truncated whole seconds until next_time; it goes negative once that time has passed.
            timeCountProperty.Value = (int)next_time.Subtract(System.DateTime.Now).TotalSeconds;
		});
		// The reactive property only emits on change, so the text redraws about once per second,
		// plus once with 0 at subscription.
		timeCountProperty.Subscribe(x => ChangeDisplay(x));

		//APIを定期的に叩く
		updateObservable.Where(_ => isDoneCureAPI && playerData != null).Where(_ => !connect_now && !time_stop).ThrottleFirst(System.TimeSpan.FromSeconds(5.0f)).Subscribe(_ =>
		{
		    ExecuteAPI();
		});
    }

    void ChangeDisplay(int timeCount)
    {
        if(time_stop ||heart_max <= cure_heart_now)
		{
			m.text = "00";
			s.text = "00";
		}
		else
		{
			// Example: 125 gives "02" and "05"; a negative count such as -3 gives minute 0 and
			// second -3, which falls out of range and shows "00".
			int minute = timeCount / 60;
			m.text = minute.ToString();

			if (0 <= minute && minute <= 60)
			{
				if(minute < 10)
				{
                    m.text = "0" + minute.ToString();
				}
			}
			else
			{
                m.text = "00";
			}

			int second = timeCount % 60;
			s.text = second.ToString();

			if (0 <= second && second <= 60)
			{
				if(second < 10)
				{
                    s.text = "0" + second.ToString();
                }
			}
			else
			{
				s.text = "00";
			}
		}

        if (DateTime.Compare(DateTime.Now, next_time) < 0)
        {
            time_stop = false;
        }
        else
        {
			// Reaching next_time is what allows the periodic API call to fire.
			isDoneCureAPI = true;
        }
    }
    
    void ExecuteAPI()
    {
        // Stays true until HeartData runs, so polling sends no second request meanwhile.
        connect_now = true;
        // APIを叩く流れ
        JsonData json = new JsonData();
        json[""] = "";

        WWWForm form = new WWWForm();
        form.AddField("uid", playerData.Uid);
        form.AddField("params", json.ToJson());

        StartCoroutine(NetworkManager.HeartPost(HeartData, form, "cureHeartTimeAPI"));
    }

    public void HeartData(JSONNode data)
    {
        connect_now = false;

        // On failure connect_now is already cleared, so polling can retry after the throttle.
        if (data == null || data["status"].AsInt != 0)
		{
            return;
        }

        Debug.Log(data);

        status = data["status"].AsInt;
        isDoneCureAPI = false;

        Debug.Log(data["player"]["heart_cure_now"].AsInt+" "+cure_heart_now+" "+data["player"]["heart_cure_now"].AsInt);
        // cure_heart_now still holds the previous response here, so the timer also stops when the
        // server count has not moved.
        if (heart_max == data["player"]["heart_cure_now"].AsInt || cure_heart_now == data["player"]["heart_cure_now"].AsInt)
        {
            //止める
            time_stop = true;
        }
        else
        {
            //時計回す
            time_stop = false;
        }

        playerData.CurHeart = data["player"]["heart"].AsInt;

        last_time = DateTime.Parse(data["player"]["heartCureTime"]);
        next_time = last_time.AddSeconds(data["player"]["heartCureSeconds"].AsInt);

        cure_heart_now = data["player"]["heart_cure_now"].AsInt;
    }
}
