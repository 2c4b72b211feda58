/*
 * Builds a present record from a JSON node. infotype selects which fields are read, and
 * getTimeString turns the date into display text and a number.
 */
using UnityEngine;
using SimpleJSON;
using System;

[Serializable]
public class PresentInfo
{
    public int InfoType;
    public int UUID;
    public String FileName;
    public int ID;
    public String Title;
    public int Count;
    public String Desc;
    public int PresentType;
    public int Time;
    public String S_Time;
    public int isPresent;
    public string JpnName;
    public PresentInfo(JSONNode data,int infotype)
    {
        InfoType = infotype;
        FileName = data["system_name"];
        Title = data["title"];
        Desc = data["desc"];
        UUID = data["uuid"].AsInt;
        ID = data["id"].AsInt;
        Count = data["count"].AsInt;
        PresentType = data["type"].AsInt;
        JpnName = data["jpn_name"];
        // Only infotype 0 reads isPresent and openedTime; any other type stores -1 and uses
        // grantTime.
        isPresent = ((infotype == 0)? data["isPresent"].AsInt : -1);
        string date = (infotype == 0)? data["openedTime"] : data["grantTime"];
        getTimeString(date);
    }

    void getTimeString(String data)
    {
        // The first three fields are taken as year, month and day. Fewer than three fields, or
        // non-digits in them, make this throw.
        string[] dateTime = data.Split(new char[] { ' ', '-', '.', ':', '/' });
        S_Time = dateTime[0] + "年" + dateTime[1] + "月" + dateTime[2] + "日";
        string n = dateTime[0] + dateTime[1] + dateTime[2];

        // Joined digits compare in date order only when month and day are zero-padded.
        Time = int.Parse(n);
    }
}
