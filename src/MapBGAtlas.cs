using UnityEngine;

/// <summary>
/// マップ背景テクスチャ用ファイル
/// </summary>
[CreateAssetMenu]
public class MapBGAtlas : ScriptableObject 
{
	/// <summary>
	/// Assigned in the editor as an asset created through CreateAssetMenu.
	/// </summary>
	public Sprite[] MapBGs;
}
