/*
 * Restores turns, time, or both, by an amount derived from EffectValue. BeginAction first scales
 * the amount according to powerMultiplicationType, then passes it to the recover helper that
 * recoverType selects.
 */
using System;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>現在のターン数・制限時間・残りターン数と時間の両方を回復させる効果</summary>
	public class NewMoveCountRecover: SubSkill {
		[SerializeField] private RecoverType recoverType;
		[SerializeField] public PowerType powerMultiplicationType;
		[HideInInspector] public float OriginMultiplication;
		[HideInInspector] public StageManager.Aff Attribute;
		public  enum PowerType{
			One,
			Attribute,
			Origin,
		}
		private enum RecoverType{
			Turn,
			Time,
			All
		}
		/// <summary>効果開始時に行う効果内容</summary>
		protected override void BeginAction(){
			// One keeps EffectValue; Origin multiplies by OriginMultiplication and truncates
			// toward zero, e.g. 5 × 1.5 gives 7; Attribute multiplies by
			// NumOfAttribute(Attribute).
			int PowerMultiplication=EffectValue;
			if(powerMultiplicationType==PowerType.Origin)
				PowerMultiplication=(int)(PowerMultiplication*OriginMultiplication);
			if(powerMultiplicationType==PowerType.Attribute)
				PowerMultiplication*=NumOfAttribute(Attribute);
			switch(recoverType){
				case RecoverType.Turn:
					TurnCountRecover(PowerMultiplication, true);
					break;
				case RecoverType.Time:
					TimeCountRecover(PowerMultiplication, true);
					break;
				case RecoverType.All:
					MoveCountRecover(PowerMultiplication, true);
					break;
			}
		}
	}
}
