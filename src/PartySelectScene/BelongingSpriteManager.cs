/*
 * Shows one sprite from an inspector-set array on this GameObject's Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PartySelectScene {
    /// <summary>
    /// 所属のスプライトを管理
    /// </summary>
    public class BelongingSpriteManager : MonoBehaviour {
        public UnityEngine.Sprite[] Belonging;  // 属性

        // 属性のスプライトを決定
        public void SetSprite(int i) {
            // An index outside Belonging throws, leaving the sprite unchanged.
            this.GetComponent<Image>().sprite = this.Belonging[i];
        }
    }
}
