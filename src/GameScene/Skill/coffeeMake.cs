/*
 * Converts randomly chosen plain or eviPiece cells into the piece described by piece data 204,
 * then returns to Playing and clears the skill-launch flag. Chosen rejects cells where i % 9 is 7
 * or 8, empty cells, and cells that hold any fixed gimmick. Each piece is converted and raised
 * above the mask as its gimmickmake particle ends, and AfterAnimation lowers all selected gimmicks
 * at once.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class coffeeMake : RandomSubSkill
    {

        public override bool Chosen(int i)
        {
            //右端の2列を除外
            int y = i % 9;
            // Example: i = 16 gives 16 % 9 = 7 and is rejected, while i = 15 gives 6 and goes on
            // to the state checks.
            if (y >= 7)
            {
                return false;
            }

            // A cell qualifies only when it holds a normal or eviPiece piece and its fixGimmicks
            // entry is none.
            return (PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece)


                && GimmickManager.fixGimmicks[i].state == GimmickManager.FixGimmickState.none);
        }


        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
        }

        public override void AfterEachAnimation(int i)
        {
            Piece piece = PieceManager.PieceMap[xs[i]];
            // The piece is converted first and then raised, one piece per finished animation.
            piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(204),false,false);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }

        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            // This skill ends the whole activation itself, unlike the skills that chain another
            // sub-skill.
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
           
            SkillManager.skillMana.isSkillLaunch=false;//コーヒー作り作成終了
        }
    }
}
