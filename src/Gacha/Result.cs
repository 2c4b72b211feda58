/*
 * Holds one character entry from the result part of a gacha JSON response. The constructor copies
 * the id, rarity, the two file names and the overlap flag from the node; indexOfCardList is left
 * for callers to set.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace Gacha
{
    /// <summary>
    /// JSONのresultのキャラに関するデータを格納するクラス
    /// </summary>
    [Serializable]
    public class Result
    {
        public int ID;
        public int Rarity;
        public string LinesFile;
        public string WaveFile;
        public int IsOverlap;
        public int indexOfCardList;

        public Result(JSONNode data)
        {
            ID = data["id"].AsInt;
            Rarity = data["rarity"].AsInt;
            LinesFile = data["linesFile"];
            WaveFile = data["waveFile"];
            IsOverlap = data["isOverlap"].AsInt;
        }
    }
}
