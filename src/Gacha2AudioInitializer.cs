/*
 * Sets the volume of this object's AudioSource in Awake when its audio type is SE, then registers
 * the source with GameAudioManager in Start.
 */
using UnityEngine;
using multi;

public class Gacha2AudioInitializer : MonoBehaviour {

    [SerializeField]
    private GameAudioType mAudioType;
    private AudioSource mAudioSource;//オーディオソース
    [SerializeField]
    private bool isNoSmall;
    
    private void Awake()
    {
        mAudioSource = GetComponent<AudioSource>();   //オーディオソースの取得
        // Only SE sources are changed: 0.65 with isNoSmall and 0.5 without. Other types keep the
        // volume set on the component.
        if (mAudioType == GameAudioType.SE)
        {
            if (isNoSmall)
            {
                mAudioSource.volume = 0.65f;
            }
            else
            {
                mAudioSource.volume = 0.5f;
            }
        }
    }
    // Use this for initialization
    void Start () {
        GameAudioManager.SetAudioSource(ref mAudioSource,mAudioType);      //Audioリスナーのセット
    }
	
}
