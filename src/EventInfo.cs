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
        // Value gives the string without the JSON quotes, like the implicit casts used in the
        // other records.
        FileName = data["fileName"].Value;
        Type = data["type"].AsInt;
        TransitionId = data["transitionId"].AsInt;
    }

}
