/*
 * Gives the ordinary board piece its destruction, scoring and match handling on top of PieceCore.
 * Damage entry points funnel into Destory, which marks the piece Dead, scores it, damages fixed
 * board gimmicks under it and fires any power effect. It then runs a delayed coroutine that
 * removes the piece or hands off to the bomb explosion sequence. RuleCheck gathers row and column
 * matches around LastPos and passes the largest group to PieceManager once none of its members is
 * still moving or dropping. The Special flag carries Destory's or FinishBoomDestory's argument
 * into scoring and power code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using static GameScene.Manager.PieceManager;
using GameScene.Utility;

namespace GameScene.Object
{
    public class UsualPiece : PieceCore
    {
        private bool Special;

        public UsualPiece()
        {
        }
        public override void InitProcess(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            InitProcessInside(pos, data);
        }
        //演出用のタイミングが必要な場合か、Stateを参照してのGridInitが必要な場合
        public virtual void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        public override void MatchDamage(int x, int y)
        {
        }

        public override void Damage(int x, int y)
        {
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            // Power hits score 100 and skip the grid damage at LastPos.
            Destory(false, false, true);
        }

        public override void SkillAction()
        {
        }

        public override void SkillDamage()
        {
            Destory();
        }

        public override void SkillDamage(int num)
        {
            Destory();
        }

        public override void SkillDelete()
        {
            Destory();
        }

        public override void SkillWait(int num)
        {
        }

        public override void GimmickDamage(Piece gim = null)
        {
            // Gimmick hits score 80 and skip the grid damage at LastPos.
            Destory(false, true);
        }

        public override void EndOfTurn()
        {
        }

        public override void BeginOfTurn()
        {
        }

        public override void PieceAction()
        {
        }

        public override void ReGroupProcess()
        {
            PieceAction();
            Container.dead = false;
            PieceManager.action.DropPiece(0.1f);
            Container.CheckTarget(false, (int)Type + 1, true, false);
            // The container is deleted only when this second CheckTarget call returns false.
            if (Container.CheckTarget(true, 0, false, false))
            {
                return;
            }
            Container.Delete();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override void NearDamage()
        {
            // Unlike Destory, this leaves Situation unchanged and plays no effects; it scores
            // using whatever Special value an earlier call left behind.
            FixDestroy();
            AddScoreAndDamage();
        }

        //Destroyになる時に呼ばれます
        public override void Destory(bool special = false, bool gimmick = false, bool power = false, bool noAction = false)
        {
            // Repeat calls are ignored once the piece is Dead. A bomb already in its explosion
            // sequence, with PowerType switched to exprosionBomb, cannot be destroyed again.
            if (Situation == PieceSituation.Dead || PowerType == PowerType.exprosionBomb)
            {
                return;
            }
            // Marked Dead before PieceAction and the other calls, so any re-entrant Destory from
            // them returns at the guard above.
            Situation = PieceSituation.Dead;
            if (noAction)
            {
                // noAction only animates the container away: there is no score, grid damage,
                // particle, power effect or delayed removal.
                Container.ScaleAndDestroy(false, false, 0.3f);
                return;
            }
            PieceAction();
            // A piece in the sle state stops after its action and stays Dead, without scoring or
            // removal here.
            if (State == PieceState.sle)
            {
                return;
            }
            Special = special;
            FixDestroy();
            AddScoreAndDamage(gimmick, power);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.pieceMatch);
            PieceManager.action.InstantiateParticle(Position, 49, -5f, null);
            if ((int)PowerType > 0 && !noAction)
            {
                PowerPieceAction();
            }
            Container.runCortian(destroyProcess);
        }

        private IEnumerator destroyProcess()
        {
            // After 0.2 seconds, an initiating bomb switches to the explosion sequence instead of
            // being removed.
            yield return new WaitForSeconds(0.2f);
            if (PowerType == PieceManager.PowerType.initiatingBomb)
            {
                FinishBoomDestory(Special);
            }
            else
            {
                Container.RemoveFromList();
                PieceManager.action.DropPiece(0.1f);
                bool arrow = false;
                // Arrow pieces get an extra target check with the first flag false and pass arrow
                // as true to ScaleAndDestroy.
                if (PowerType == PieceManager.PowerType.arrowHorizontal || PowerType == PieceManager.PowerType.arrowVertical)
                {
                    arrow = true;
                    Container.CheckTarget(false, (int)Type + 1, true, false);
                }

                // If this check returns true, the coroutine ends and ScaleAndDestroy is never
                // called.
                if (Container.CheckTarget(true, (int)Type + 1, false, false))
                {
                    yield break;
                }
                Container.ScaleAndDestroy(arrow, false, 0.3f);
            }
        }

        private void PowerPieceAction()
        {
            if (PowerType == PieceManager.PowerType.rainbow)
            {
                // Rainbow picks a random colour index from 0 to 5, since the integer Random.Range
                // excludes its upper bound; other power types use the piece's own Type.
                PieceManager.action.PowerProcess(PowerType, LastPos, (PieceManager.PieceType)Random.Range(0, 6), false);
            }
            else if ((int)PowerType > 0)
            {
                PieceManager.action.PowerProcess(PowerType, LastPos, Type, Special);
            }
        }

        private void AddScoreAndDamage(bool gimmick = false, bool power = false)
        {
            // For example, Destory() with all flags false damages the grid object at LastPos and
            // assigns 60. Gimmick true assigns 80 and power true assigns 100; with both true, 80
            // is assigned and then 100.
            if (!gimmick && !power)
            {
                GridManager.GridObjDamage((int)LastPos.x, (int)LastPos.y);
            }
            if (!Special && !gimmick && !power)
            {
                GameManager.action.PuzzleScore = 60;
            }
            if (gimmick)
            {
                GameManager.action.PuzzleScore = 80;
            }
            if (power)
            {
                GameManager.action.PuzzleScore = 100;
            }
        }

        public override void FinishBoomDestory(bool special = false)
        {
            Special = special;
            Container.runCortian(boomDestoryProcess);
        }

        private IEnumerator boomDestoryProcess()
        {
            // Switching PowerType first makes the guard in Destory reject any further hits during
            // the 1.5 second wait.
            PowerType = PieceManager.PowerType.exprosionBomb;
            Situation = PieceSituation.Exploding;
            Container.ScaleAndDestroy(false, true, 0.3f);
            yield return new WaitForSeconds(1.5f);
            FixDestroy();
            PieceManager.action.PowerProcess(PieceManager.PowerType.exprosionBomb, Position, Type, Special);
            yield return new WaitForSeconds(0.1f);
            Container.CheckTargetDie(true, (int)Type + 1);
        }

        public override void FixDestroy()
        {
            var list = Container.LastPos;
            // Cells are indexed as x * Grid.Width + y; for example, with width 9 the cell (2, 3)
            // is index 21.
            var x = (int)list.x * Grid.Width + (int)LastPos.y;
            var gim = GimmickManager.fixGimmicks[x];
            // A plain board is damaged by any piece, but a piece board only when its Type matches
            // this piece's Type.
            if ((gim.state == GimmickManager.FixGimmickState.pieceBoard && gim.Type == (int)Type) || gim.state == GimmickManager.FixGimmickState.board)
            {
                gim.PowerDamage();
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////

        public override void RuleCheck()
        {
            // Row matches, column matches and the piece itself must total at least three for the
            // match to be processed.
            List<Piece> col = Util.ListPlus(Container.GetRaw((Vector2)Container.LastPos, Type), Container.GetCollumn((Vector2)Container.LastPos, Type), Container);
            if (col.Count >= 3)
            {
                listProcess(col);
            }
        }

        private void listProcess(List<Piece> list)
        {
            List<int> listCountArray = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                listCountArray.Add(list[i].getListCount());
            }
            // Chooses the piece whose own list is longest, and IndexOf takes the first on a tie;
            // for example, counts 3, 5, 5 pick index 1. RuleCheck guarantees at least three
            // entries, so the maximum is always found.
            int maxListConut = Mathf.Max(listCountArray.ToArray());
            int maxListNum = listCountArray.IndexOf(maxListConut);
            List<Piece> correctList = list[maxListNum].getList();
            // This piece is set Waiting before the check, so it stays Waiting even when processing
            // is postponed because a member is still Moving or Drop.
            Situation = PieceSituation.Waiting;
            foreach (Piece item in correctList)
            {
                if ((bool)item && (item.situation == PieceSituation.Moving || item.situation == PieceSituation.Drop))
                {
                    return;
                }
            }
            foreach (Piece item2 in correctList)
            {
                // Entries that convert to false are skipped when members are marked Waiting.
                if ((bool)item2)
                {
                    item2.situation = PieceSituation.Waiting;
                }
            }
            PieceManager.action.PieceProcess(correctList,Container);
        }

    }
}
