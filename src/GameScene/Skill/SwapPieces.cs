/*
 * Rotates the contents of player-chosen pieces. Each chosen piece takes the state, type and
 * powerType of the next chosen one, and the last takes those of the first. Chosen and MaxGettable
 * share the same state filter, and both MaxGettable and GetNumber turn a count below 2 into 0.
 * AfterChoose stores the selection in xs and x and starts the hit particle. AfterAnimation, which
 * runs after that particle, performs the rotation, calls RuleCheck on each moved piece and
 * finishes the skill.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class SwapPieces : SubSkillNeedInput
    {
        /// <summary>
        /// Chosen board indices in selection order, written by AfterChoose and read by
        /// AfterAnimation.
        /// </summary>
        int[] xs;
        /// <summary>
        /// Number of valid entries in xs.
        /// </summary>
        int x;

        public override bool Chosen(int num,int i,int[] chosen)
        {
            // Empty cells are never selectable.
            if(PieceManager.PieceMap[num]==null)
            {
                return false;
            }

            PieceManager.PieceState state = PieceManager.PieceMap[num].State;

            //入れ替え対象とするピース。ステージギミックのピース以外を対象にする場合は、これらの値を追加すればよい。
            if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical
                || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece || state == PieceManager.PieceState.dyna)
            {
                
                return true;
            }

            return false;
        }

        public override int MaxGettable()
        {
            int maxNumber = 0;

            //要件を満たすピースの数を計算
            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                if (PieceManager.PieceMap[i] == null)
                {
                    continue;
                }

                PieceManager.PieceState state = PieceManager.PieceMap[i].State;

                if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical
                || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece || state == PieceManager.PieceState.dyna)
                {
                    maxNumber++;
                }
            }

            //選択数を2以上に絞る
            if (maxNumber < 2)
            {
                // A single eligible piece has nothing to swap with, so a count of 1 is reported as
                // 0.
                maxNumber = 0;
            }

            return maxNumber;
        }

        public override int GetNumber(int num)
        {
            // Same floor as MaxGettable: a request of 1 becomes 0, while 3 stays 3.
            if (num < 2)
            {
                return 0;
            }
            else
            {
                return num;
            }
        }

        public override void AfterChoose(int[] chosen, int num)
        {
            xs = chosen;
            x = num;
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(chosen, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            //スワップ開始
            PieceManager.PieceState state = PieceManager.PieceMap[xs[0]].State;
            // The first piece's state, type and power are saved here because the loop below
            // overwrites that piece.
            PieceManager.PieceType tyepe = PieceManager.PieceMap[xs[0]].Type;
            PieceManager.PowerType power = PieceManager.PieceMap[xs[0]].powerType;

            // Example with x = 3 and pieces A, B, C: A takes B, B takes C, and then the last piece
            // takes the saved A, giving B, C, A.
            for (int i = 0; i < x - 1; i++)//最後以外のもの
            {
                //次ので現在のを置き換える
                PieceManager.PieceMap[xs[i]].ChangeState(PieceManager.PieceMap[xs[i + 1]].State, PieceManager.PieceMap[xs[i + 1]].Type,1);
                PieceManager.PieceMap[xs[i]].powerType = PieceManager.PieceMap[xs[i + 1]].powerType;
            }

            PieceManager.PieceMap[xs[x-1]].ChangeState(state, tyepe,1);//最後は最初に保管したもので入れ替え
            PieceManager.PieceMap[xs[x - 1]].powerType = power;

            // RuleCheck runs only after the whole rotation, so each check sees the final
            // arrangement.
            for(int i = 0; i < x; i++)
            {
                if(PieceManager.PieceMap[xs[i]]!=null)
                {
                    PieceManager.PieceMap[xs[i]].RuleCheck();
                }
            }
            
            FinishSkill();
        }

        /// <summary>
        /// Clears all particles, returns the game to Playing and hides the screen mask.
        /// </summary>
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }

        
    }
}
