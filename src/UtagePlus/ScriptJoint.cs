/*
 * When enabled, this subscribes to the adventure page's text changes with an empty handler, and
 * switches the mSankaku toggle on each time the main game UI closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace UtagePlus
{
    public class ScriptJoint : MonoBehaviour
    {
        [SerializeField]
        private AdvPage mAdvPage;
        [SerializeField]
        private UtageUguiMainGame mUtageUguiMainGame;
        [SerializeField]
        private Toggle mSankaku;



        private void OnEnable()
        {
            this.mAdvPage.OnChangeText.AddListener((callback)=>this.OnChangeText(callback));
            this.mUtageUguiMainGame.onClose.AddListener(delegate
            {
                mSankaku.isOn = true;
            });

        }



        private void OnChangeText(AdvPage advPage)
        {
        }
    }
}
