/*
 * Plays background music and sound effects through two AudioSources, using one persistent
 * SoundManager object that loads its clips from a SoundData asset in Awake. Music volume is an
 * index from 0 to 5 into a table of levels, read from save data. PlayBgmNext stores a follow-up
 * action, and Update runs it once the current track has started and then stopped, so a non-looping
 * track can chain into the next. FadeOutBgm fades the music source with DOTween after a one-second
 * delay, and PlayBgm kills such tweens before it schedules a new clip.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource bgmSource;

    [SerializeField]
    private AudioSource seSource;

    private SoundData soundData;

    private float[] bgmVolumeTable = new float[6] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };

    private float[] seVolumeTable = new float[6] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };

    private Action nextBgmAction = null;
    /// <summary>
    /// Reset by PlayBgm and set by Update once the clip's time passes zero, so a queued next-track
    /// action waits until the new clip has actually played.
    /// </summary>
    private bool afterStart = false;

    /// <summary>
    /// Searches for an object named SoundManager, then for SoundManager(Clone), which is the name
    /// Instantiate gives a prefab copy. Only when neither has the component does it load and
    /// instantiate the prefab, and later calls then find that copy by the second name.
    /// </summary>
    public static SoundManager GetSoundManager()
    {
        SoundManager manager = null;
        GameObject managerObj = GameObject.Find("SoundManager");
        if (managerObj != null)
        {
            manager = managerObj.GetComponent<SoundManager>();
        }

        if (manager == null)
        {
            managerObj = GameObject.Find("SoundManager(Clone)");
            if (managerObj != null)
            {
                manager = managerObj.GetComponent<SoundManager>();
            }
        }

        if (manager == null)
        {
            const string path = "audio/SoundManager";
            var asset = AssetLoader.Load<GameObject>(path);
            var managerAsset = GameObject.Instantiate(asset);
            manager = managerAsset.GetComponent<SoundManager>();
        }

        return manager;
    }

    void Awake()
    {
        // Keeps the manager across scene loads, so the lookup above keeps finding the same
        // instance.
        DontDestroyOnLoad(this);

        soundData = AssetLoader.Load<SoundData>("audio/SoundData");

        SetBgmVolume(SavedataManager.GetSavedataManager().GetBGMVolume());
        SetSeVolume(SavedataManager.GetSavedataManager().GetSEVolume());
    }

    void Start()
    {      
    }

    // Update is called once per frame
    void Update()
    {
        if (nextBgmAction != null && afterStart && !bgmSource.isPlaying)
        {
            Debug.Log("finish jingle");
            // Cleared before the call, so a track the action queues with PlayBgmNext is kept.
            Action nextAction = nextBgmAction;
            nextBgmAction = null;
            nextAction();
        }

        if (bgmSource.clip != null && bgmSource.time > 0f)
        {
            afterStart = true;
        }
    }

    public void PlaySe(SeName seName)
    {        
        PlaySeInterrupt(seName);
    }

    public void PlaySeInterrupt(SeName seName)
    {
        seSource.PlayOneShot(soundData.GetSe(seName));        
    }

    public void PlayFirstDealSe()
    {
        seSource.clip = soundData.GetSe(SeName.GameStartDeal);
        seSource.PlayScheduled(0.01f);        
    }

    public void SetSeVolume(float volume)
    {
        seSource.volume = volume;
    }

    public void PlayBgmIfNeed(BgmName bgmName,bool loop=true)
    {
        // If the clip name matches, the track is already set and is not restarted.
        if (bgmSource.clip != null && bgmSource.clip.name == soundData.GetBgm(bgmName).name)
        {
            return;
        }

        PlayBgm(bgmName, loop);
    }

    public void PlayBgm(BgmName bgmName, bool loop = true)
    {
        bgmSource.clip = soundData.GetBgm(bgmName);
        bgmSource.loop = loop;
        afterStart = false;

        SetBgmVolume(SavedataManager.GetSavedataManager().GetBGMVolume());

        // Stops a running fade so it can't keep lowering the volume that was just restored.
        bgmSource.DOKill();
        bgmSource.PlayScheduled(0.000001f);
    }

    public void PlayBgmNext(BgmName bgmName, Action callback = null)
    {
        nextBgmAction = () =>
        {
            if (callback != null)
            {
                callback();
            }
            PlayBgm(bgmName);
        };
    }

    public void FadeOutBgm(float duration,Action callback=null)
    {
        bgmSource.DOFade(0f, duration).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }          
            
        }).SetDelay(1.0f);
    }

    /// <summary>
    /// For example, 3 gives 0.6, while 9 is logged and clamped to 5, which gives full volume.
    /// </summary>
    public void SetBgmVolume(int table_num)
    {
        // zero is mute
        if (table_num > bgmVolumeTable.Length - 1)
        {
            Debug.Log("SetBgmVolume parameter is 0~5 but send parameter is " + table_num);
            table_num = bgmVolumeTable.Length - 1;
        }

        bgmSource.volume = bgmVolumeTable[table_num];
    }

    public void SetSeVolume(int table_num)
    {
        // zero is mute
        if (table_num > seVolumeTable.Length - 1)
        {
            Debug.Log("SetSeVolume parameter is 0~5 but send parameter is " + table_num);
            table_num = seVolumeTable.Length - 1;
        }

        seSource.volume = seVolumeTable[table_num];
    }
}
