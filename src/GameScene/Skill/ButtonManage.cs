/*
 * Button handler that passes its index i to SkillManager's IconSubSkill and ignores presses unless
 * the game state is Playing.
 */
using UnityEngine;
using UnityEngine.UI;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Skill
{
    public class ButtonManage : MonoBehaviour
    {
        public int i; //スキルボタンID

        public void skillact()
        {
            if(GameManager.curState == GameState.Playing)
            {
                SkillManager.skillMana.IconSubSkill(i);
            }
        }
    }
}
