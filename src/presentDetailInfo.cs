/*
 * Attaches one PresentInfo record to a GameObject as a component field.
 */
using UnityEngine;

//
// データ管理オブジェクト 
//

public class presentDetailInfo : MonoBehaviour
{
    public PresentInfo info;
}
