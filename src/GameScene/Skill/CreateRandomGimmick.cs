/*
 * Replaces randomly picked pieces with gimmicks. BeginAction keeps the pieces whose state is in
 * SourcePiece, asks RandomSelect for a count chosen by targetType, and flashes them. ParticleAfter
 * rebuilds each picked piece still present through ChooseClass, using piece data for a random
 * CreatePiece entry, then calls DropPiece(0.38f). ChangePiece carries the picks between the two
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Skill
{
	/// <summary>
	/// ランダムでギミックを作成する
	/// </summary>
	public class CreateRandomGimmick : SubSkill
	{
		/// <summary>
		/// 生成元対象ギミックリスト
		/// </summary>
		[SerializeField]
		private List<Manager.PieceManager.PieceState> SourcePiece = null;

		/// <summary>
		/// 生成ギミック
		/// </summary>
		[SerializeField]
		public List<Manager.PieceManager.SummonType> CreatePiece = null;

		/// <summary>
		/// 生成ギミックの為のスキル対象数はスキルマスターデータを踏襲
		/// 効果対象数を使用して個数可変
		/// </summary>
		public TargetType targetType;
		int[] ChangePiece;

		[HideInInspector]
		public int OriginTargetNumber = 1;

		public enum TargetType
		{
			EffectPower,
			Origin
		}

		#region スキル発動対象の条件

		public bool Chosen(Object.Piece piece)
		{
			if (piece == null) return false;
			return SourcePiece.Contains(piece.state);
		}

		#endregion スキル発動対象の条件

		#region 演技開始処理

		protected override void BeginAction()
		{
			int[] changeAblePieces = NominationFiltering(Chosen);
			// Origin uses the hidden OriginTargetNumber (default 1) and EffectPower uses
			// EffectValue, so with EffectValue 4, Origin still asks for only 1 piece.
			int changePieceNum = targetType == TargetType.Origin ? OriginTargetNumber : EffectValue;

			ChangePiece = RandomSelect(changeAblePieces, changePieceNum);

			ParticlePlay(ChangePiece, ParticleType.flash);
		}

		#endregion 演技開始処理

		#region 演技終了後処理

		protected override void ParticleAfter()
		{

			for (int i = 0; i < ChangePiece.Length; ++i)
			{
			    Object.Piece targetL = Manager.PieceManager.PieceMap[ChangePiece[i]];
				if (targetL != null)
				{
				    // Integer Random.Range excludes its maximum, so with three entries the index
				    // is 0, 1 or 2; each target draws its own index, and CreatePiece needs at
				    // least one entry.
				    int GimmickIndex = Random.Range(0, CreatePiece.Count);

				    targetL.ChooseClass(targetL.Position, Manager.PieceDataManager.GetPieceData((int)CreatePiece[GimmickIndex]));
				}
			}

			Manager.PieceManager.action.DropPiece(0.38f);
		}

        #endregion 演技終了後処理
    }
}
