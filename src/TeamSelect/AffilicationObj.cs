/*
 * Image that shows one of its serialized sprites picked by a 1-based value, fetching its Image
 * component first if none is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
	public class AffilicationObj : multi.UIImage
	{
		[SerializeField] private Sprite[] affilicationImg;
		protected override void Awake()
		{
			base.Awake();
		}

		public override void Init(int _value)
		{
			Debug.Log("affilicataion_value : " + _value);
			if(!image)image = GetComponent<Image>();
			// Init(1) shows the first sprite; the value must lie between 1 and the sprite count.
			image.sprite = affilicationImg[_value - 1];
        }

        public override void Delete()
        {
			base.Delete();
        }
    
	}
}
