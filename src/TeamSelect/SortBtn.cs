/*
 * Sort option button: each click passes its curType as an int to the given selector. Each InitBtn
 * call adds one more subscription.
 */
using UnityEngine;
using UniRx;

namespace TeamSelect
{
	public class SortBtn : multi.SelectButtonObj
	{
		public MemberScreen.SortButtonObjType curType;

		protected override void Awake ()
		{
			base.Awake ();
		}

		public override void InitBtn (SelectType selectType)
		{
			button.onClick.AsObservable ().Subscribe (_ => {
				selectType ((int)curType);
			});
		}
	}
}
