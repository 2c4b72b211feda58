/*
 * Holds one shop entry's values and shows its price and count in two Text fields. setInfo stores
 * Sale without showing it and does not set Goods.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour {

	public int ID;
	public int Count;
	public int Price;
	public int Sale;
	public int Goods;

	public Text priceRender;
	public Text countRender;

	[SerializeField]
	private Transform paretn;

	public void setInfo(int id ,int count ,int price,int sale)
	{
		ID = id;
		Count = count;
		Price = price;
		Sale = sale;
		priceRender.text = Price.ToString ();
		countRender.text = Count.ToString ();
	}
}
