/*
 * Wipes the durability of randomly chosen pieces in state Target, which is xmas_ball unless set
 * otherwise in the inspector, and then chains the create_present sub-skill. Each selected gimmick
 * is raised as its hit animation ends. AfterAnimation lowers them and calls SkillDelete on each
 * selected piece, and FinishSkill hands koukachi to create_present.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class XmasBallDamageAndPresent : RandomSubSkill
    {
        /// <summary>
        /// クリスマスボールの耐久力を削りつつ、クリスマスプレゼントを作成する
        /// </summary>
        public PieceManager.PieceState Target =PieceManager.PieceState.xmas_ball;//対象はデフォルトでクリスマスボール
        public override bool Chosen(int i)
        {
            Piece piece = PieceManager.PieceMap[i];
            // Only the single state held in Target qualifies; changing Target in the inspector
            // changes which pieces are hit.
            return piece != null && piece.State == Target;
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown();

            for (int i = 0; i < x; i++)
            {
                PieceManager.PieceMap[xs[i]].SkillDelete();//耐久力全消き
            }

            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            // Game state is not returned to Playing here; the chained sub-skill takes over with
            // koukachi as its value.
            CallAnotherSubSkill("create_present", koukachi);
        }
    }
}
