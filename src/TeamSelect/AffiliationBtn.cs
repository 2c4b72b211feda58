/*
 * Button that, after InitBtn, passes its configured affiliation type as an int to the given
 * callback on each click; each InitBtn call adds another subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace TeamSelect
{
	public class AffiliationBtn : multi.SelectButtonObj
	{
		public MemberScreen.AffilicationType curtype = MemberScreen.AffilicationType.matori;
		protected override void Awake()
		{
			base.Awake();
		}

        public override void InitBtn(multi.SelectButtonObj.SelectType selectType)
        {
			button.onClick.AsObservable().Subscribe( _ => {
				selectType((int)curtype);
			});
		}
	}
}
