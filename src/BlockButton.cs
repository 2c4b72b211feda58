/*
 * Places a map block button at the block's coordinates and switches to the event arrow and check
 * sprites on event maps. It shows the opened-book sprite when the block is already released. A
 * click forwards the stored MapBlock to MapSceneManager.manager.BlockButtonOpen. BlockRelease and
 * IsCelebrate are separate later calls that show the open book and play the particle effect.
 */
using UnityEngine;
using torretroLib;
using UnityEngine.UI;

/// <summary>
/// マップ上のブロック成立させるボタンオブジェクト
/// </summary>
public class BlockButton : MonoBehaviour
{
	//本アイコン画像
	[Header("アイコン画像")]
	public Sprite[] BookSprite;

	//チェックマークアイコン画像
	public Sprite CheckButtonSprite;

	//イベント矢印画像
	public Sprite EventArrowSprite;

	//矢印アイコン
	[Header("ステージ構成オブジェクト")]
	public Image ArrowImg;

	//チェックマークアイコン
	public Image ButtonImg;

	//本アイコン
	public Image BookImg;

	//ステージ情報
	MapBlock blockInfo;

	public ParticleSystem particle;

	//ボタンの初期化
	public void InitButton(bool isEvent, MapBlock info)
	{
		blockInfo = info;
		GetComponent<RectTransform>().localPosition = new Vector2(info.posX, info.posY);
		//イベントマップの場合は画像変更
		if (isEvent)
		{
			ArrowImg.sprite = EventArrowSprite;
			ButtonImg.sprite = CheckButtonSprite;
		}

		//開放済の場合は開封済の本絵
		if (info.isRelease == 1)
		{
			BookImg.sprite = BookSprite[1];
		}

		//イベント処理登録
		var button = GetComponent<Button>();
		// Each InitButton call adds another OnClicked listener, so calling it twice on one button
		// would call BlockButtonOpen twice per click.
		button.onClick.AddListener(OnClicked);
		gameObject.SetActive(true);

	}

	/// <summary>
	/// ボタン押された時の処理
	/// </summary>
	public void OnClicked()
	{
		MapSceneManager.manager.BlockButtonOpen(blockInfo);
	}
		
	/// <summary>
	/// ブロック開放演出
	/// </summary>
	public void BlockRelease()
	{
		BookImg.sprite = BookSprite [1];
	}

	public void IsCelebrate()
	{
		particle.Play();
		Debug.Log ("BlockButton: Particle Play");
	}
}
