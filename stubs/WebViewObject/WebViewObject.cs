// Stand-in for unity-webview's WebViewObject (a native web view; here it fetches the page and keeps its state).
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public string Url { get; private set; }
    /// <summary>The fetched page, or null until it has arrived.</summary>
    public string Text { get; private set; }
    public string Error { get; private set; }
    public bool Visible { get; private set; }
    public string UserAgent { get; private set; }
    public int MarginLeft { get; private set; }
    public int MarginTop { get; private set; }
    public int MarginRight { get; private set; }
    public int MarginBottom { get; private set; }

    /// <summary>Receives the messages the page sends to the app; a fetched page runs no script, so none arrive.</summary>
    Action<string> callback;
    WWW request;

    public void Init(Action<string> cb, bool transparent, string ua)
    {
        callback = cb;
        UserAgent = ua;
    }

    public void LoadURL(string url)
    {
        Url = url;
        Text = null;
        Error = null;
        if (request == null) EngineLoop.Updated += Poll;
        request = new WWW(url, null, UserAgent == null ? null : new Dictionary<string, string> { { "User-Agent", UserAgent } });
    }

    void Poll()
    {
        if (request == null || !request.isDone) return;
        EngineLoop.Updated -= Poll;
        Error = string.IsNullOrEmpty(request.error) ? null : request.error;
        Text = Error == null ? request.text : null;
        request = null;
        Debug.Log("[webview] " + Url + (Error == null ? " loaded, " + Text.Length + " chars" : " failed: " + Error));
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        MarginLeft = left; MarginTop = top; MarginRight = right; MarginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        Visible = v;
        Debug.Log("[webview] " + (v ? "shown" : "hidden"));
    }
}
