/*
 * Keeps a single BGM object alive across scene loads: later copies destroy themselves in Awake.
 * BGMPlay starts the attached AudioSource only when it is not already playing.
 */
using UnityEngine;

public class Gacha2BGMManager : MonoBehaviour
{
    private static bool created;
    private static Gacha2BGMManager instance;
    public static Gacha2BGMManager Instance { get { return instance; } }
    [SerializeField] public bool dontDestroyEnabled = true;

    private void Awake()
    {
        // The first instance is kept, so a copy placed in the next scene removes its own
        // GameObject and keeps the first one's music running.
        if (instance != null && this != instance)
        {
            created = false;
            Destroy(this.gameObject);
            return;
        }
        created = true;
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void BGMPlay()
    {
        AudioSource audio = GetComponent<AudioSource>();
        if (!audio.isPlaying)
        {
            audio.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Clearing dontDestroyEnabled destroys the surviving object on the next frame.
        if (!dontDestroyEnabled)
        {
            created = false;
            Destroy(this.gameObject);
        }
    }

}
