/*
 * Builds a notice record from a JSON node. String fields use SimpleJSON's implicit string
 * conversion, and numbers use AsInt.
 */
using UnityEngine;
using SimpleJSON;
using System;

[Serializable]
public class NoticeInfo {

    public int ID;
    public int Type;
    /// <summary>
    /// Holds defect_flag as an integer, not a bool.
    /// </summary>
    public int isDefect;
    public string Title;
    public string Detail;
    public string FileName;
    public string OpenedTime;
    public string SubTitle;
    public string WebURL;



    public NoticeInfo(JSONNode data)
    {
        ID = data["id"].AsInt;
        Type = data["type"].AsInt;
        isDefect = data["defect_flag"].AsInt;
        this.Title= data["title"];
        Detail = data["detail"];
        FileName = data["fileName"];
        OpenedTime = data["openedTime"];
        SubTitle = data["sub_title"];
        WebURL = data["web_url"];
    }
}
