/*
 * Lets the player pick board cells by hand before a subclass applies its effect through
 * ProcessToTarget. BeginAction works out how many cells are needed, opens the chooser animation
 * and starts a tap or trace coroutine. The coroutine polls the mouse once per frame and records
 * picks in TargetPiece. When the count is reached, or a trace is released, PieceSelectEnd closes
 * the chooser and plays particles, and ParticleAfter then hands the picks to ProcessToTarget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;
using System.Linq;
using DG.Tweening;

namespace GameScene.Skill
{
    /// <summary>
    /// 指定系スキル - DesignationSubSkill
    /// </summary>
    public abstract class DesignationSubSkill : SubSkill
    {
        /// <summary>
        /// 指定方法
        /// </summary>
        public enum DesignationType
        {
            Tap,
            /// <summary>
            /// Trace builds a path while the button is held; each new cell must be adjacent to the
            /// previous pick, and release ends early.
            /// </summary>
            Trace,
        }

        /// <summary>
        /// 指定数-対象-
        /// </summary>
        public enum TargetType
        {
            EffectPower,
            Origin,
        }

        // 指定方法
        [SerializeField]
        DesignationType designationType;
        // 指定対象マピ属性
        [SerializeField]
        List<PieceManager.PieceState> TargetPieceType;
        // 指定数
        public TargetType targetType = TargetType.EffectPower;
        /// <summary>
        /// Read only when targetType is Origin, and still capped by the number of eligible cells.
        /// </summary>
        [SerializeField]
        public int OriginPower;

        // マスを指定する、配列
        List<int> TargetPiece;

        /// <summary>
        /// Fetched from SkillAnimationmanager at the start of each BeginAction; every choose,
        /// unchoose and finish call goes through it, so it must be set before either coroutine
        /// runs.
        /// </summary>
        DesignationSkillAnimationManager designationSkillAnimationManager;

        /// <summary>
        /// マスを指定して能力を行使する
        /// </summary>
        protected abstract void ProcessToTarget(int[] target);

        // 指定可能
        public bool Chosen(Piece piece, int position)
        {
            // Used as the filter that counts eligible cells in BeginAction; an empty cell is never
            // eligible.
            if(piece == null)
            {
                return false;
            }
            return TargetPieceType.Contains(piece.State) && AdditionalConditions(piece, position);
        }

        /// <summary>
        /// Checked on each clicked cell; it shares the state test with Chosen but uses
        /// AdditionalSelectConditions, so clicking can be stricter than the count taken in
        /// BeginAction.
        /// </summary>
        public bool SelectChosen(Piece piece, int position)
        {
            if (piece == null)
            {
                return false;
            }
            return TargetPieceType.Contains(piece.State) && AdditionalSelectConditions(piece, position);
        }

        /// <summary>
        /// 追加条件設定
        /// </summary>
        /// <returns></returns>
        protected virtual bool AdditionalConditions(Piece piece, int position)
        {
            return true;
        }
        /// <summary>
        /// 選択の追加条件
        /// </summary>
        /// <param name="piece"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        protected virtual bool AdditionalSelectConditions(Piece piece, int position)
        {
            return true;
        }
        /// <summary>
        /// 非選択図の処理
        /// </summary>
        protected virtual void UnSelect(int position) { }

        /// <summary>
        /// Runs first in BeginAction, before filtering, so a subclass can prepare state that its
        /// condition hooks read.
        /// </summary>
        protected virtual void Initialize() { }

        protected override void BeginAction()
        {
            // 初期化処理の呼び出し
            Initialize();
            // 有効な対象マス
            int[] ValidPiece = NominationFiltering(Chosen);
            designationSkillAnimationManager = SkillAnimationmanager.GetComponent<DesignationSkillAnimationManager>();
            // A fresh list per activation; picks are kept in order, which Trace relies on for
            // adjacency and stepping back.
            TargetPiece = new List<int>();
            designationSkillAnimationManager.imageappear();
            // Example: EffectValue 5 with only 3 eligible cells gives a count of 3; with none
            // eligible the count is 0 and the skill is interrupted.
            int SelectPiecePower = EffectValue;

            if (targetType == TargetType.Origin)
            {
                SelectPiecePower = OriginPower;
            }
            if (ValidPiece.Length < SelectPiecePower) { SelectPiecePower = ValidPiece.Length; }
            // スキルを発動できない状況であれば、強制的に終了
            if (SelectPiecePower <= 0)
            {
                // The chooser image is already shown, so it is closed before interrupting.
                designationSkillAnimationManager.choosefinish();
                SkillInterruption();
                return;
            }
            switch (designationType)
            {
                case DesignationType.Tap:
                    StartCoroutine(PieceTap(SelectPiecePower));
                    break;
                case DesignationType.Trace:
                    StartCoroutine(PieceTrace(SelectPiecePower));
                    break;
            }
        }

        /// <summary>
        /// 連打式
        /// </summary>
        IEnumerator PieceTap(int power)
        {
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Clicks that hit nothing, or hit an object without a Piece, are ignored for
                    // this frame.
                    GameObject TouchObject = PieceManager.action.pieceTouchChecker(Input.mousePosition);
                    if (TouchObject == null)
                    {
                        yield return 0;
                        continue;
                    }
                    Piece piece = TouchObject.GetComponent<Piece>();
                    if (piece == null)
                    {
                        yield return 0;
                        continue;
                    }
                    // Cell index is x * Grid.width + y; e.g. x 2, y 3 on a width of 9 gives 21.
                    int position = (int)(piece.Position.x*Grid.width+piece.Position.y);
                    if (!TargetPiece.Contains(position))
                    {
                        if (SelectChosen(piece, position))
                        {
                            PieceSelect(position);
                            TargetPiece.Add(position);
                        }
                        // Reaching the count is the only way this loop ends.
                        if (TargetPiece.Count >= power)
                        {
                            PieceSelectEnd();
                            yield break;
                        }
                    }else
                    {
                        // Clicking an already picked cell removes it, so each tap toggles.
                        PieceUnSelect(position);
                        TargetPiece.Remove(position);
                    }
                }
                yield return 0;
            }
        }

        /// <summary>
        /// なぞり式
        /// </summary>
        IEnumerator PieceTrace(int power)
        {
            // Set by a fresh press and cleared when the path is walked back to its start, so a
            // drag must begin with a new press.
            bool isHold = false;
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    isHold = true;
                }
                if (Input.GetMouseButton(0))
                {
                    if (isHold)
                    {
                        GameObject TouchObject = PieceManager.action.pieceTouchChecker(Input.mousePosition);
                        if (TouchObject == null)
                        {
                            yield return 0;
                            continue;
                        }
                        Piece piece = TouchObject.GetComponent<Piece>();
                        if (piece == null)
                        {
                            yield return 0;
                            continue;
                        }
                        int position = (int)(piece.Position.x * Grid.width + piece.Position.y);

                        if (!TargetPiece.Contains(position))
                        {
                            if (SelectChosen(piece, position))
                            {
                                // 隣接チェック
                                if (TargetPiece.Count != 0) {
                                    // A cell that is not adjacent to the most recent pick is
                                    // skipped without ending the drag.
                                    if (!IsAdjacent(position, TargetPiece[TargetPiece.Count - 1]))
                                    {
                                        yield return 0;
                                        continue;
                                    }
                                } 
                                PieceSelect(position);
                                TargetPiece.Add(position);
                            }
                            if (TargetPiece.Count >= power)
                            {
                                PieceSelectEnd();
                                yield break;
                            }
                        }else
                        {
                            // 戻る動作処理
                            int SelectNo = TargetPiece.IndexOf(position);
                            // Moving back onto the second-to-last pick removes the last one, e.g.
                            // path [10, 11, 12] back over 11 leaves [10, 11]; touching any other
                            // earlier pick does nothing.
                            int LastElement = TargetPiece.Count - 1;
                            if (SelectNo == (LastElement -1))
                            {
                                PieceUnSelect(TargetPiece[LastElement]);
                                TargetPiece.RemoveAt(LastElement);
                                // If only the first pick is left, it is removed too and isHold is
                                // cleared, leaving an empty path.
                                if (TargetPiece.Count == 1)
                                {
                                    isHold = false;
                                    PieceUnSelect(position);
                                    TargetPiece.Remove(position);
                                }
                            }
                        }
                    }
                }
                // Releasing with at least one pick ends selection, possibly with fewer cells than
                // power; releasing with none keeps waiting.
                if (Input.GetMouseButtonUp(0)) {
                    if (TargetPiece.Count != 0)
                    {
                        PieceSelectEnd();
                        yield break;
                    }
                }
                yield return 0;
            }
        }

        /// <summary>
        /// 2つのマスが隣り合っているかを判定する
        /// </summary>
        bool IsAdjacent(int piecePosition1, int PiecePosition2)
        {
            // Only index differences of exactly 1 or 9 count as adjacent; e.g. 10 and 19 pass, 10
            // and 20 do not.
            int PosAbsolute = Mathf.Abs(piecePosition1 - PiecePosition2);
            if(PosAbsolute == 1) { return true; }
            if(PosAbsolute == 9) { return true; }
            return false;
        }

        void PieceSelect(int piecePosition)
        {
            designationSkillAnimationManager.choose(piecePosition);
        }

        void PieceUnSelect(int piecePosition)
        {
            // The subclass hook runs before the animation unchooses the cell.
            UnSelect(piecePosition);
            designationSkillAnimationManager.unchoose(piecePosition);
        }

        void PieceSelectEnd()
        {
            // TargetPiece is left intact here because ParticleAfter still needs it.
            designationSkillAnimationManager.choosefinish();
            TargetParticlePlay(TargetPiece.ToArray());
        }

        protected virtual void TargetParticlePlay(int[] target)
        {
            ParticlePlaySimultaneous(target);
        }

        protected override void ParticleAfter()
        {
            // ToArray gives ProcessToTarget its own array, so the Clear that follows does not
            // empty what the subclass received.
            ProcessToTarget(TargetPiece.ToArray());
            TargetPiece.Clear();
        }
    }
}
