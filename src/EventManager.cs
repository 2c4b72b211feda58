/*
 * Wires one click callback onto every given GameObject: each object's existing EventTrigger gets a
 * PointerClick entry that invokes the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class EventManager {

	public static void Set(GameObject[] item, UnityAction<BaseEventData> call) {//追加
        for (int i = 0; i < item.Length; i++) {
            EventTrigger trigger = item[i].GetComponent<EventTrigger>();             // イベントデータを追加(PointerClick)
            EventTrigger.Entry entry =  new EventTrigger.Entry();                    // イベントトリガーを作成
            entry.eventID = EventTriggerType.PointerClick;                           // トリガーを使用したいイベントを指定
            entry.callback.AddListener(call);                                      // コールバックを追加
            // Assigning a new list rather than appending drops any earlier entries, so after Set
            // each trigger holds only this PointerClick entry.
            trigger.triggers = new List<EventTrigger.Entry>();                     // イベントトリガーのトリガーリストを初期化
            trigger.triggers.Add(entry);                                           // イベントトリガーのトリガーリストにトリガーを追加
		}
	}
}
