// Stand-in for iTween (a project-modified copy with a custom ease), moving over engine time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeAtCharacterSelect }

    Vector3 from, to;
    float time = 1f, delay, elapsed;
    string onComplete;
    GameObject onCompleteTarget;

    /// <summary>Puts the object at the given position and moves it back to where it was.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.to = target.transform.position;
        foreach (DictionaryEntry e in args)
        {
            switch (((string)e.Key).ToLowerInvariant())
            {
                case "position": tween.from = (Vector3)e.Value; break;
                case "time": tween.time = Convert.ToSingle(e.Value); break;
                case "delay": tween.delay = Convert.ToSingle(e.Value); break;
                case "easetype": break; // the only ease, easeAtCharacterSelect, eases out
                case "oncomplete": tween.onComplete = (string)e.Value; break;
                case "oncompletetarget": tween.onCompleteTarget = (GameObject)e.Value; break;
            }
        }
        target.transform.position = tween.from;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        float eased = 1f - (1f - t) * (1f - t) * (1f - t);
        transform.position = Vector3.LerpUnclamped(from, to, eased);
        if (t < 1f) return;
        Destroy(this);
        if (onComplete != null) (onCompleteTarget != null ? onCompleteTarget : gameObject).SendMessage(onComplete);
    }
}
