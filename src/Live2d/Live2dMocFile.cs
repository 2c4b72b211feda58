/*
 * Holds a serialized moc TextAsset, exposed through MocFile, and on Awake stores itself in the
 * static live2dmocFile, so the most recently awakened instance can be reached there.
 */
using UnityEngine;

namespace Live2d
{
    public class Live2dMocFile : MonoBehaviour
    {
        //インスタンス
        public static Live2dMocFile live2dmocFile = null;

        //mocファイル
        [SerializeField]
        TextAsset mocFile = null;

        public TextAsset MocFile
        {
            get { return mocFile; }

            set
            {
                mocFile = value;
            }
        }

        void Awake()
        {
            live2dmocFile = this;
        }
    }
}
