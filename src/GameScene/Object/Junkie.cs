/*
 * Turns randomly chosen board cells into pieces built from piece data 92 at the end of a turn, as
 * many as a shared static counter asks for. It gathers the positions of this gimmick's kind,
 * builds one distance map per position, and lists cells at least a threshold distance from all of
 * them. The threshold starts at 7 and drops by one whenever the list runs empty; once it would go
 * below 2 the counter is zeroed and creation stops.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object { 
public class Junkie : Gimmick
{
    private System.Random rnd = new System.Random();
    private List<Vector3> junkies = new List<Vector3>();
    List<int[]> distanceMapList = new List<int[]>();

    const int CAN_PUT_DISTANCE = 7;
    const int MINIMUT_PUT_DISTANCE = 2;
    /// <summary>
    /// Static, so one count is shared by every Junkie; the first instance whose EndOfTurn runs
    /// spends it, and later instances in the same turn return early.
    /// </summary>
    static int makeTraffickerCounter = 0;

    public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
    {
        //ジャンキー爆発エフェクト
        Manager.PieceManager.action.LoadParticle(103);

        GameObject particleObj = Manager.PieceManager.action.InstantiateParticle(pos, 103, -1f, Animator.transform);
        if (particleObj)
        {

            // Looping keeps the effect repeating instead of stopping after one cycle.
            particleObj.GetComponent<ParticleSystem>().loop = true;
            particleObj.GetComponent<ParticleSystem>().Play();
        }
    }

    public override void GimmickDamage(Piece gim = null) { }

    public override void EndOfTurn()
    {
        Debug.Log("どれだけ作るか" + makeTraffickerCounter);
        if (makeTraffickerCounter <= 0)
        {
            return;
        }

        rebornTrafficker();
    }

    void rebornTrafficker()
    {
        junkies.Clear();
        Manager.PieceManager.setGimmickPlaces(junkies, State); //ジャンキーそれぞれの座標が入った配列を作る
        List<int> canPutPlaceList = new List<int>();           //ジャンキーを置ける場所のリスト

        setDistanceMapList();                                  //ジャンキーから見たマップ上のワールド距離を保存するリスト
        int avgDistance = CAN_PUT_DISTANCE;                    //基本的なジャンキーからの距離算出(ここから減らしながら算出する)
        // Trace: the list starts empty, so it is filled at distance 7 and the threshold becomes 6;
        // if that list runs out, refills try 6, 5, 4, 3, then 2, and at 1 the loop ends.
        while (makeTraffickerCounter > 0)
        {
            if (canPutPlaceList.Count == 0)
            {
                if (avgDistance < MINIMUT_PUT_DISTANCE)
                {
                    makeTraffickerCounter = 0;
                    break;
                }

                setCanPutPlaces(ref canPutPlaceList, avgDistance);
                avgDistance--;
                continue;
            }

            createTrafficer(ref canPutPlaceList);
        }
    }

    void createTrafficer(ref List<int> canPutPlaceList)
    {
        int randomNum = rnd.Next(canPutPlaceList.Count);
        makeTraffickerCounter--;
        Debug.Log("トラフィッカーの作成");
        Vector3 realPos = Manager.PieceManager.reverseNumToVector3(canPutPlaceList[randomNum]);
        // The flat index is x times Witdh plus y, matching the board's row-major layout.
        Piece piece = Manager.PieceManager.PieceMap[(int)(realPos.x * Witdh + realPos.y) ];
        piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(92), true);
        // Removing the chosen cell stops the same cell from being picked twice in one fill.
        canPutPlaceList.RemoveAt(randomNum);
    }

    void setDistanceMapList()
    {
        distanceMapList.Clear();
        for(int i = 0; i < junkies.Count; i++)
        {
            int[] distanceMap = new int[Manager.PieceManager.PieceMap.Length];
            Vector3 junkiePos = junkies[i];
            Manager.PieceManager.setDistanceMap(ref distanceMap, (int)junkiePos.x, (int)junkies[i].y);
            distanceMapList.Add(distanceMap);
        }
    }

    private bool setCanPutPlaces(ref List<int> canPutPlaces, int avgDistance)
    {
        //ジャンキーたちの平均距離に応じて置ける場所を確保する
        setOverAvgDistancePosition(ref canPutPlaces, avgDistance);
        if(canPutPlaces.Count > 0)
        {
            return true;
        }

        return false;
    }

    //平均距離より離れたとこでかつ、降れないとこに設定する
    private void setOverAvgDistancePosition(ref List<int>canPutPlaces, int avgDistance)
    {
        for(int i = 0; i < Manager.PieceManager.PieceMap.Length; i++)
        {
            bool canPut = true;
            for(int j = 0; j < distanceMapList.Count; j++)
            {
                // A cell fails if any single map puts it nearer than the threshold; exactly equal
                // distance still passes, and with no maps every cell passes.
                if (avgDistance > distanceMapList[j][i])
                {
                    canPut = false;
                    break;
                }
            }

            //ジャンキーを置ける場所に計画する
            if (canPut && Manager.PieceManager.checkArea(i) && !Manager.PieceManager.isGimmick(i))
            {
                canPutPlaces.Add(i);
            }
        }
    }

    public void addTrafficerCounter()
    {
        makeTraffickerCounter++;
    }
}
}
