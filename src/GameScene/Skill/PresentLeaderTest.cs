/*
 * A random sub-skill that turns chosen normal pieces into special pieces. Chosen filters the
 * eligible cells, Act starts a hit particle over the chosen positions, and AfterEachAnimation
 * raises each piece above the screen mask. AfterAnimation lowers the pieces, converts the first x
 * entries of xs, then calls FinishSkill. FinishSkill clears the particles, returns the game state
 * to Playing and fades the mask out.
 */
using UnityEngine;
using UnityEngine.Events;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// Test Skill T-リーダー
    /// </summary>
    public class PresentLeaderTest : RandomSubSkill {
        public PresentLeaderTest() : base() {
        }

        public override bool Chosen(int i) {
            // Only occupied cells in the normal state qualify, so empty cells and pieces that are
            // already special are never picked.
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }

        public override void Act(int i) {
            //アニメーションのスタート.
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i) {
            //ピースを上に持ってくる.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void FinishSkill() {
            //アニメーションを削除.
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            //状態をPlayingに戻す.
            GameManager.SetState(GameState.Playing);
            //ぼかしが消えるように.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }

        public override void AfterAnimation() {
            //ピースを下に戻す.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for(int i = 0; i < x; i++) {
                ChangePiece(xs[i]);
            }

            // FinishSkill runs only after every piece is converted, so the state returns to
            // Playing with the new pieces already in place.
            FinishSkill();
        }

        private void ChangePiece(int pos) {
            // Random.Range with ints excludes the upper bound, giving 0 to 99. Each threshold is
            // tested after earlier bands are subtracted: 20% eviPiece 1, 25% eviPiece 3, 35%
            // eviPiece 5, 7% vertical arrow, 7% horizontal arrow, 4% bomb, and the remaining 2%
            // rainbow. For example, 50 becomes 30, then 5, which is below 35, giving eviPiece 5.
            int ran = Random.Range(0, 100);
            if(ran < 20) {
                // Every branch keeps the piece's Type and changes only its state and third
                // argument.
                PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[pos].Type, 1);
            } else {
                ran -= 20;
                if(ran < 25) {
                    PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[pos].Type, 3);
                } else {
                    ran -= 25;
                    if(ran < 35) {
                        PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[pos].Type, 5);
                    } else {
                        ran -= 35;
                        if(ran < 7) {
                            PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.arrowVertical, PieceManager.PieceMap[pos].Type, 1);
                        } else {
                            ran -= 7;
                            if(ran < 7) {
                                PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.arrowHorizontal, PieceManager.PieceMap[pos].Type, 1);
                            } else {
                                ran -= 7;
                                if(ran < 4) {
                                    PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.bomb, PieceManager.PieceMap[pos].Type, 1);
                                } else {
                                    PieceManager.PieceMap[pos].ChangeState(PieceManager.PieceState.rainbow, PieceManager.PieceMap[pos].Type, 1);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
