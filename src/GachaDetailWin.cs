using UnityEngine;

/// <summary>
/// ガチャ詳細ウィンドウ（詳細ページはGachaWebViewWinで開く）
/// </summary>
public class GachaDetailWin : MonoBehaviour
{
}
