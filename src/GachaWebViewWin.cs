/*
 * Shows a gacha detail page in an embedded web view over a filter image, and hides both again.
 * UrlBuilder adds a time query parameter to a URL.
 */
using System;
using DG.Tweening;
using multi;
using UnityEngine;
using UnityEngine.UI;

public class GachaWebViewWin : MonoBehaviour
{
    private const string baseURL = "https://cdn.example/gacha_data/";

    public GameObject gachaDetailUI;
    public RawImage filter;

    [SerializeField]
    private WebViewObject WebViewObject;
    [SerializeField]
    private GameObject gachaUI;


    public void ShowWebView(string path)
    {
        filter.enabled = true;
        String url = baseURL + path;
        // Init runs on every show and logs each message the page sends.
        WebViewObject.Init((msg) =>
        {
            Debug.Log(msg);
        }, false, "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53");
        WebViewObject.LoadURL(url);

        // A top margin of 160 leaves the header above the page visible.
        WebViewObject.SetMargins(0, 160, 0, 0);
        gachaDetailUI.SetActive(true);
        WebViewObject.SetVisibility(true);
    }

    public void CloseBack()
    {
        filter.enabled = false;
        gachaDetailUI.SetActive(false);
        WebViewObject.SetVisibility(false);
    }

    // URL末尾に現在時刻をつけて文字列で返す
    public string UrlBuilder(string url)
    {
        // Uses & if the URL already has a query, so "a?x=1" becomes "a?x=1&t=" plus the local time
        // down to the second.
        url += url.Contains("?") ? "&" : "?";
        url += "t=" + DateTime.Now.ToString("yyyyMMddHHmmss");
        return url;
    }
}
