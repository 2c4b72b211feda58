/*
 * Five SubSkills that pick random pieces and rebuild or convert them. Each follows the same two
 * steps. BeginAction filters candidates with Chosen through NominationFiltering, lets RandomSelect
 * pick some, stores them in ChangePiece and flashes them. ParticleAfter reads ChangePiece, changes
 * each piece and calls DropPiece(0.38f). The classes differ in their filter (piece type, index
 * band with a fixed-gimmick check, or state list) and in what each picked piece becomes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Skill
{
	/// <summary>
	/// Turns randomly picked normal pieces of the listed types into the single CreatePiece gimmick.
	/// </summary>
	public class CreateGimmickColor : SubSkill
	{

		/// <summary>
		/// 生成ギミックの色取得
		/// </summary>
		[SerializeField]
		private List<GameScene.Manager.PieceManager.PieceType> TargetColor = null;

		/// <summary>
		/// 生成ギミックの為のスキル対象数はスキルマスターデータを踏襲
		/// 効果対象数を使用して個数可変
		/// </summary>
		public TargetType targetType;

		/// <summary>
		/// 生成ギミック
		/// </summary>
		[SerializeField]
		private Manager.PieceManager.SummonType CreatePiece;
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
			// Only pieces in the normal state qualify; every other state is rejected before the
			// type is checked.
			if (piece.State != Manager.PieceManager.PieceState.normal) return false;
			return TargetColor.Contains(piece.type);
        }

        #endregion スキル発動対象の条件

        #region 演技開始処理

        protected override void BeginAction()
        {
			int[] changeAblePieces = NominationFiltering(Chosen);
            // Origin asks for OriginTargetNumber pieces (1 unless set from code), and EffectPower
            // asks for EffectValue.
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
                    targetL.ChooseClass(targetL.Position, Manager.PieceDataManager.GetPieceData((int)CreatePiece));
                }
            }

            Manager.PieceManager.action.DropPiece(0.38f);
        }

        #endregion 演技終了後処理
    }

	/// <summary>
	/// Creates the CreatePiece gimmick on random pieces whose state is in TargetPiece and whose
	/// index modulo Grid.height falls within Bottom..Top.
	/// </summary>
	public class CreateGimmickLineRange : SubSkill
	{
		[SerializeField]
		private List<Manager.PieceManager.PieceState> TargetPiece = null;

		/// <summary>
		/// Bottom and Top are 1-based and inclusive; Chosen turns them 0-based by subtracting 1.
		/// </summary>
		[Range(1, 9)]
		[SerializeField]
		private int Bottom = 1;

		[Range(1, 9)]
		[SerializeField]
		private int Top = 9;

		/// <summary>
		/// 生成ギミックの為のスキル対象数はスキルマスターデータを踏襲
		/// 効果対象数を使用して個数可変
		/// </summary>
		public TargetType targetType;

		/// <summary>
		/// 生成ギミック
		/// </summary>
		[SerializeField]
		private Manager.PieceManager.SummonType CreatePiece;

		/// <summary>
		/// When false, cells whose fixed gimmick state is anything but none are rejected; when
		/// true, that state is ignored.
		/// </summary>
		[SerializeField]
		private bool IsOnFixedGimmick = false;

		int[] ChangePiece;

		[HideInInspector]
		public int OriginTargetNumber = 1;

		public enum TargetType
		{
			EffectPower,
			Origin
		}

		public bool Chosen(Object.Piece piece, int i)
		{
			if (piece == null) return false;
			// With height 9, Bottom 3 and Top 5, index 13 gives 4, which is inside 2..4 and
			// passes; index 10 gives 1 and fails.
			var target = i % Object.Grid.height;
			if (target < Bottom - 1 || target > Top - 1) return false;
			// A cell without a fixGimmicks entry is rejected in both modes.
			if (Manager.GimmickManager.fixGimmicks[i] == null) return false;
			if (IsOnFixedGimmick == false) { 
				if (Manager.GimmickManager.fixGimmicks[i].state != Manager.GimmickManager.FixGimmickState.none) return false;
			}
			return TargetPiece.Contains(piece.State);
		}

		protected override void BeginAction()
		{
			int[] changeAblePieces = NominationFiltering(Chosen);
			int changePieceNum = targetType == TargetType.Origin ? OriginTargetNumber : EffectValue;

			ChangePiece = RandomSelect(changeAblePieces, changePieceNum);

			ParticlePlay(ChangePiece, ParticleType.flash);
		}

		protected override void ParticleAfter()
		{

			for (int i = 0; i < ChangePiece.Length; ++i)
			{
			    Object.Piece targetL = Manager.PieceManager.PieceMap[ChangePiece[i]];
				if (targetL != null)
				{
					targetL.ChooseClass(targetL.Position, Manager.PieceDataManager.GetPieceData((int)CreatePiece));
				}
			}

			Manager.PieceManager.action.DropPiece(0.38f);
		}
	}

	/// <summary>
	/// Replaces random pieces in the TargetPiece states with heart_bomb piece data, and on some of
	/// them also calls PowerDamage with the bomb state.
	/// </summary>
	public class CreateHeartBomb : SubSkill
	{
		[SerializeField]
		private List<Manager.PieceManager.PieceState> TargetPiece = null;
		
		int[] ChangePiece;
		
		public bool Chosen(Object.Piece piece)
		{
			if (piece == null) return false;
			return TargetPiece.Contains(piece.State);
		}

		protected override void BeginAction()
		{
			int[] changeAblePieces = NominationFiltering(Chosen);
            // EffectValue alone sets the count, because this class has no targetType.
            int changePieceNum = EffectValue;

			ChangePiece = RandomSelect(changeAblePieces, changePieceNum);

			ParticlePlay(ChangePiece, ParticleType.flash);
		}

		protected override void ParticleAfter()
		{
			for (int i = 0; i < ChangePiece.Length; ++i)
			{
				Object.Piece targetL = Manager.PieceManager.PieceMap[ChangePiece[i]];
				if (targetL)
				{
					targetL.ChooseClass(targetL.Position, Manager.PieceDataManager.GetPieceData((int)Manager.PieceManager.SummonType.heart_bomb));
					// Integer Random.Range(0, 20) yields 0 to 19, so values 0 to 5 give a 6 in 20
					// chance per piece; the unbraced if covers only the PowerDamage line.
					if (Random.Range(0, 20) < 6)
					targetL.PowerDamage(Manager.PieceManager.PieceState.bomb);
				}
			}

			Manager.PieceManager.action.DropPiece(0.38f);
		}
	}

	/// <summary>
	/// Converts random pieces in the sourcePiece states into the arrow, bomb or rainbow state
	/// chosen by ForPowerType.
	/// </summary>
	public class CreatePowerPiece : SubSkill
	{
		[SerializeField]
		PowerType ForPowerType;

		[SerializeField]
		private List<Manager.PieceManager.PieceState> sourcePiece = null;

		int[] ChangePiece;

		enum PowerType
		{
            /// <summary>
            /// Arrow picks horizontal or vertical per piece at random; every other value maps to
            /// one fixed state.
            /// </summary>
            Arrow,
			HorizonArrow,
			VerticalArrow,
			Bomb,
			Rainbow
		}

		#region スキル発動対象の条件

		public bool Chosen(Object.Piece piece)
		{
			if (piece == null) return false;
			return sourcePiece.Contains(piece.State);
		}

		#endregion スキル発動対象の条件

		#region 演技開始処理

		protected override void BeginAction()
		{

			int[] changeAblePieces = NominationFiltering(Chosen);
		    int changePieceNum = EffectValue;

		    ChangePiece = RandomSelect(changeAblePieces, changePieceNum);

			ParticlePlay(ChangePiece, ParticleType.flash);
        }

        #endregion 演技開始処理

        #region 演技終了後処理

        protected override void ParticleAfter()
        {
            for (int i = 0; i < ChangePiece.Length; ++i)
            {
	            // The switch runs once per piece, so each Arrow pick rolls separately; ChangeState
	            // is called without a null test, so each picked cell must still hold a piece.
	            switch (ForPowerType)
	            {
	            case PowerType.HorizonArrow:
		            Manager.PieceManager.PieceMap[ChangePiece[i]].ChangeState(Manager.PieceManager.PieceState.arrowHorizontal, 1);
		            break;

	            case PowerType.VerticalArrow:
		            Manager.PieceManager.PieceMap[ChangePiece[i]].ChangeState(Manager.PieceManager.PieceState.arrowVertical, 1);
		            break;
	            case PowerType.Arrow:
		            // Random.Range(0, 2) returns 0 or 1, giving each direction an even chance.
		            if (Random.Range(0, 2) == 0)
		            {
			            Manager.PieceManager.PieceMap[ChangePiece[i]].ChangeState(Manager.PieceManager.PieceState.arrowHorizontal, 1);
		            }
		            else
		            {
			            Manager.PieceManager.PieceMap[ChangePiece[i]].ChangeState(Manager.PieceManager.PieceState.arrowVertical, 1);
		            }
		            break;

	            case PowerType.Bomb:
		            Manager.PieceManager.PieceMap[ChangePiece[i]].ChangeState(Manager.PieceManager.PieceState.bomb, 1);
		            break;

	            case PowerType.Rainbow:
		            Manager.PieceManager.PieceMap[ChangePiece[i]].ChangeState(Manager.PieceManager.PieceState.rainbow, 1);
		            break;
	            }
            }

            Manager.PieceManager.action.DropPiece(0.38f);
        }


        #endregion 演技終了後処理
    }
}
