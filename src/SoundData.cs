/*
 * Holds the music and sound-effect clip arrays and finds a clip by casting the enum to an index,
 * returning null when the index is past the array end.
 */
using UnityEngine;

public class SoundData:UnityEngine.ScriptableObject
{
    public AudioClip[] bgmClips;
    public AudioClip[] seClips;

    public AudioClip GetBgm(BgmName bgm_num)
    {
        if ((int)bgm_num > bgmClips.Length -1)
        {
            return null;
        }
        else
        {
            return bgmClips[(int)bgm_num];
        }
    }

    public AudioClip GetSe(SeName se_num)
    {
        if ((int)se_num > seClips.Length -1 )
        {
            return null;
        }
        else
        {
            return seClips[(int)se_num];
        }
    }
}
