using UnityEngine;
using SimpleJSON;
using System;


[Serializable]
public class EventInfo
{
    public int ID;
    public String FileName;
    public int Type;
    public int TransitionId;

    public EventInfo(JSONNode data)
    {
        ID = data["id"].AsInt;
        // ToString keeps the JSON quotes around a string, unlike the implicit casts used in the
        // other records.
        FileName = data["fileName"].ToString();
        Type = data["type"].AsInt;
        TransitionId = data["transitionId"].AsInt;
    }

}
