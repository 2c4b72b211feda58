/*
 * Base class for skills where the player picks cells. Action computes the largest usable count
 * with MaxGettable and the wanted count with GetNumber. It gives the child "PieceGetter" the
 * DesignationSkillAnimationManager, then either finishes at once or starts the getter with the
 * smaller count. The getter returns the picks through AfterChoose.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    public abstract class SubSkillNeedInput : SubSkill
    {
        /// <summary>
        /// Passed unchanged to the getter's Operate.
        /// </summary>
        public bool hit;
        /// <summary>
        /// スキルを使用できるか
        /// </summary>
        /// <param name="num">盤面の番号</param>
        /// <param name="i">現在選択している数</param>
        /// <param name="chosen">ユーザが選択供した盤面の番号</param>
        /// <returns></returns>
        public abstract bool Chosen(int num, int i, int[] chosen);

        /// <summary>
        /// 最大効果値
        /// </summary>
        /// <returns>効果を発揮できる最大値</returns>
        public virtual int MaxGettable()
        {
            // The default counts cells that Chosen accepts as a first pick (i = 0, empty array),
            // so rules that depend on earlier picks do not lower it.
            int count = 0;
            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                if (Chosen(i, 0, new int[0]))
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 効果値に補正があったら使う
        /// </summary>
        /// <returns>効果値</returns>
        public virtual int GetNumber(int num)
        {
            return num;
        }
        public override void Action(int n)
        {
            int max = MaxGettable();
            int num = GetNumber(n);
			Debug.Log(transform.FindChild("PieceGetter").gameObject);
            // anim must be set before Operate, because the getter's Operate uses it to show the
            // image.
            transform.FindChild("PieceGetter").GetComponent<PieceGetterForSkill>().anim = SkillAnimationmanager.GetComponent<DesignationSkillAnimationManager>();
			//使用可能限界が0だったら
			if (max == 0 || num == 0 || n == 0)
            {
                // Any zero among the maximum, the adjusted value or the raw effect value ends the
                // skill without input.
                FinishSkill();
            }
            else if (num <= max)
            {
                transform.FindChild("PieceGetter").GetComponent<PieceGetterForSkill>().Operate(num, hit);
            }
            else
            {
                // Example: wanted 5 with maximum 3 asks for 3 picks.
                transform.FindChild("PieceGetter").GetComponent<PieceGetterForSkill>().Operate(max, hit);
            }
            
        }
        /// <summary>
        /// 配列は初期化されている
        /// </summary>
        /// <param name="chosen"></param>
        /// <param name="num"></param>
        public abstract void AfterChoose(int[] chosen, int num);
    }
}
