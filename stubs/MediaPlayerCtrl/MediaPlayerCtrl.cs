// Stand-in for EasyMovieTexture's MediaPlayerCtrl (movie player; a movie "plays" for a fixed length of engine time).
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    /// <summary>Engine seconds a movie plays before it ends.</summary>
    public static float MovieLength = 3f;

    public event Action OnReady;
    public event Action OnEnd;

    public string FileName { get; private set; }
    public bool IsReady { get; private set; }
    public bool IsPlaying { get; private set; }
    public float Position { get; private set; }

    bool loading;

    public void Load(string fileName)
    {
        FileName = fileName;
        IsReady = false;
        IsPlaying = false;
        Position = 0f;
        loading = true;
        Debug.Log("[movie] load '" + fileName + "'");
    }

    public void Play()
    {
        IsPlaying = true;
        Debug.Log("[movie] play '" + FileName + "'");
    }

    void Update()
    {
        if (loading)
        {
            // The frame after Load: the movie is ready.
            loading = false;
            IsReady = true;
            if (OnReady != null) OnReady();
            return;
        }
        if (!IsReady || !IsPlaying) return;
        Position += Time.deltaTime;
        if (Position < MovieLength) return;
        IsPlaying = false;
        Debug.Log("[movie] end '" + FileName + "'");
        if (OnEnd != null) OnEnd();
    }
}
