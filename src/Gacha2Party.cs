/*
 * Result-screen slot holding a drawn card, its slot index and a bond or new badge.
 */
using multi;
using UnityEngine;
using UnityEngine.UI;

public class Gacha2Party : MonoBehaviour {
    public GameObject kizuna;
    public GameObject newww;
    public Image nameTag;
    public int num;
    public int ID;
    public DataManager.Card card;

    public void SetKizunaNew(bool levelup)
    {
        // Activates one badge only; neither is hidden here.
        if (levelup)
        {
            kizuna.SetActive(true);
        }
        else
        {
            newww.SetActive(true);
        }
    }

    public void Card()
    { 
        card = Gacha.Gacha2PartyManager.GetCardFromId(ID);
        Gacha2DetailMenuCtrl.Instance.Open(card);
    }
}
