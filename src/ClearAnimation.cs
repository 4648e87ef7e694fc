/*
 * Plays the stage-clear sequence. After a short real-time wait, cards fly to a central point, fan
 * out to fixed angles, and slide into a row while a logo, a shine particle and a sound play. Then
 * time and score fade in with new-record badges, achievements are checked, and a jingle leads into
 * the title music. Each step is a closure pushed onto StepQueue and run from Update; the last
 * card's tween completion in one step calls the method that enqueues the next, so steps run
 * strictly in order. FinishAllAnimation turns true half a second after the title-music callback
 * fires, for other code to poll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ClearAnimation : MonoBehaviour
{
    private Animator DialogAnim;
    private Animator LogoAnim;

    private ParticleSystem PaperEffect;
    private ParticleSystem Particle;

    [SerializeField]
    private Canvas AnimaCanvas;

    [SerializeField]
    private Text TimeObject;

    [SerializeField]
    private Text ScoreObject;

    /// <summary>
    /// Set together with each Enqueue and cleared once Update has run the step; while false, Update
    /// ignores the queue.
    /// </summary>
    private bool StartNextStep = false;

    private Queue<System.Action> StepQueue = new Queue<System.Action>();

    private List<Card> AnimaCards;

    public float CardMoveDuration = 0.5f;

    private int CanvasSortingOrder;

    public float angle_duration = 0.025f;

    public float CenterCardTwistDuration = 0.1f;

    /// <summary>
    /// One entry per card position, so these tables cover eight cards; index i gives the final
    /// angle and slide target of card i+1.
    /// </summary>
    public float[] CenterCardAngles = { 21, 15, 9, 3, -3, -9, -15, -21 };

    public int[] distanceX = { 820, 860, 900, 940, 980, 1020, 1060, 1100 };

    /// <summary>
    /// These values are negated when used, so cards land below the origin, e.g. the first card
    /// slides to (820, -470).
    /// </summary>
    public int[] distanceY = { 470, 450, 440, 433, 433, 440, 450, 470 };

    private float Time;
    private int Score;

    private float BestTime;
    private int BestScore;

    private CardDealer.SuitKind suit;
    private int StageNum;

    private bool isNoHint;
    private bool isNoRedo;

    public bool FinishAllAnimation = false;

    public Ease CardMoveEase;
    public Ease SlideEase;

    void Start()
    {
        CanvasSortingOrder = AnimaCanvas.sortingOrder;

        LoadPrefabFromAssetBundle();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs at most one step per frame, so a queued step starts on the next Update after it was
        // enqueued.
        if (StartNextStep && StepQueue.Count > 0)
        {
            StepQueue.Dequeue()();
            StartNextStep = false;
        }
    }

    public void StartClearAnim(int stage_num, List<Card> cards, float time, int score, bool is_no_hint, bool is_no_redo)
    {
        AnimaCards = cards;
        StageNum = stage_num;

        Time = time;
        Score = score;

        isNoHint = is_no_hint;
        isNoRedo = is_no_redo;

        // Bests are read here, before any step runs, and compared later in ShowAchievement.
        BestTime = SavedataManager.GetSavedataManager().GetBestClearTime(StageNum);
        BestScore = SavedataManager.GetSavedataManager().GetBestScore(StageNum);

        // Started by name string, so the coroutine method must keep exactly this name.
        StartCoroutine("PlayClearAnimAfterWait");
    }

    private IEnumerator PlayClearAnimAfterWait()
    {
        // Real-time wait, so the delay still elapses when the time scale is zero.
        yield return new WaitForSecondsRealtime(0.5f);

        PlayClearAnimWithCard();
    }

    private void PlayClearAnimWithCard()
    {
        StartNextStep = true;
        StepQueue.Enqueue(() =>
        {
            int card_num = 0;
            AnimaCanvas.gameObject.SetActive(true);

            Animator DialogAnimation = Instantiate(DialogAnim, AnimaCanvas.transform);

            foreach (Card card in AnimaCards)
            {
                card_num++;
                // A per-card copy for the closure, since card_num keeps changing; only the last
                // card's completion advances the sequence.
                int my_num = card_num;
                // Each card sorts 10 above the previous one, e.g. base+10, base+20, base+30, so
                // later cards draw on top.
                card.GetComponent<SpriteRenderer>().sortingOrder = CanvasSortingOrder + card_num * 10;

                // All cards share the same duration and delay, so when the last card completes,
                // all of them have.
                card.transform.DOMove(new Vector3(960, -540), CardMoveDuration).SetDelay(0.5f).SetEase(CardMoveEase).OnComplete(() =>
                {
                    if (my_num == AnimaCards.Count)
                    {
                        RotateCard();
                    }
                });
            }
        });
    }

    private void RotateCard()
    {
        StartNextStep = true;

        int card_num = 0;

        StepQueue.Enqueue(() =>
        {
            foreach (Card card in AnimaCards)
            {
                card_num++;

                int my_num = card_num;

                // card_num starts at 1, so card n uses CenterCardAngles[n-1]; e.g. the first card
                // tilts to 21 degrees and the eighth to -21.
                float to_angle = CenterCardAngles[card_num - 1];

                card.transform.DORotateQuaternion(Quaternion.Euler(0.0f, 0.0f, to_angle), angle_duration).SetDelay(CenterCardTwistDuration).OnComplete(() =>
                {
                    if (my_num == AnimaCards.Count)
                    {
                        SlideCard();
                    }
                });
            }
        });
    }

    private void SlideCard()
    {
        StartNextStep = true;

        StepQueue.Enqueue(() =>
        {
            Animator LogoAnimation = Instantiate(LogoAnim, AnimaCanvas.transform);

            StartCoroutine("ReadyParticle");

            SoundManager.GetSoundManager().PlaySeInterrupt(SeName.ClearLogoAndTrumpOpen);

            for (int i = 0; i < AnimaCards.Count; i++)
            {
                int my_num = i;
                // Card i slides to (distanceX[i], -distanceY[i]) in 0.25 s; completion of the last
                // index triggers ShowAchievement.
                AnimaCards[i].transform.DOMove(new Vector3(distanceX[i], -distanceY[i]), 0.25f).SetEase(SlideEase).OnComplete(() =>
                {
                    if (my_num == AnimaCards.Count - 1)
                        ShowAchievement();
                });
            }
        });
    }

    private IEnumerator ReadyParticle()
    {
        yield return new WaitForSecondsRealtime(0.2f);

        ParticleSystem particles = Instantiate(Particle);

        // Placed horizontally midway between the fourth and fifth cards, keeping the fourth card's
        // y and z, so this indexing needs at least five cards.
        Vector3 pos = AnimaCards[3].transform.position;
        pos.x = Mathf.Lerp(pos.x, AnimaCards[4].transform.position.x, 0.5f);

        particles.transform.position = pos;

        Renderer[] renderers = particles.GetComponents<Renderer>();
        
        foreach (Renderer rend in renderers)
        {
            // One above the canvas base, below the cards, which start at base+10.
            rend.sortingOrder = CanvasSortingOrder + 1;
        }

        Destroy(particles.gameObject, 2.0f);
    }

    private void ShowAchievement()
    {
        StartNextStep = true;

        StepQueue.Enqueue(() =>
        {
            //ちょっとウェイトする
            float wait_time = 0.5f;

            // Time is in seconds; e.g. 125.7 gives second 5.7 and minute about 2.095, shown as
            // 02:05 after flooring.
            float second = Time % 60;
            float minute = (Time / 60);
            
            Debug.Log("second => " + second);
            Debug.Log("minute => " + minute);

            // Minutes are capped at 99 so the display stays two digits; seconds are left
            // unchanged.
            if(minute > 99)
            {
                minute = 99;
            }

            string timestr = (minute < 10 ? "0" + Mathf.Floor(minute) : Mathf.Floor(minute).ToString()) + ":" + (second < 10 ? "0" + Mathf.Floor(second) : Mathf.Floor(second).ToString());


            TimeObject.gameObject.SetActive(true);
            ScoreObject.gameObject.SetActive(true);

            // The inner text objects are found by the child names Time and Score.
            Text Time_text = TimeObject.transform.Find("Time").GetComponent<Text>();
            Text Score_text = ScoreObject.transform.Find("Score").GetComponent<Text>();

            TimeObject.transform.SetAsLastSibling();
            ScoreObject.transform.SetAsLastSibling();

            Time_text.text = timestr;
            Score_text.text = Score.ToString();

            // Frame and text start fully transparent so they fade in from zero after wait_time.
            TimeObject.color = new Color(1, 1, 1, 0);
            ScoreObject.color = new Color(1, 1, 1, 0);

            TimeObject.DOFade(1, 0.5f).SetDelay(wait_time);
            ScoreObject.DOFade(1, 0.5f).SetDelay(wait_time);

            Time_text.color = new Color(1, 1, 1, 0);
            Score_text.color = new Color(1, 1, 1, 0);

            Time_text.DOFade(1, 0.5f).SetDelay(wait_time);
            Score_text.DOFade(1, 0.5f).SetDelay(wait_time);

            // A lower time is better, so only a strictly faster clear shows the time badge; only a
            // strictly higher score shows the score badge.
            if (Time < BestTime)
            {
                Image record_time = TimeObject.transform.Find("record").GetComponent<Image>();

                Color color = record_time.color;

                record_time.gameObject.SetActive(true);
                record_time.color = new Color(color.r, color.g, color.b, 0);
                record_time.DOFade(1, 0.5f).SetDelay(wait_time);
            }


            if (Score > BestScore)
            {
                Image record_score = ScoreObject.transform.Find("record").GetComponent<Image>();

                Color color = record_score.color;

                record_score.gameObject.SetActive(true);
                record_score.color = new Color(color.r, color.g, color.b, 0);
                record_score.DOFade(1, 0.5f).SetDelay(wait_time);
            }

            StartCoroutine("ReadyPaperEffect");

            bool isHighLevel = false;
            // The two checks are independent: a stage above 30 counts as both high and middle, and
            // 11 to 30 as middle only.
            if(CardDealer.GetLastChooseStage() > 30)
            {
                isHighLevel = true;
            }

            bool isMiddleLevel = false;
            if (CardDealer.GetLastChooseStage() > 10)
            {
                isMiddleLevel = true;
            }

            AchievementChecker.CheckClearAchievement(isNoHint, isNoRedo, Time, Score, isHighLevel, isMiddleLevel);
            StartCoroutine("DelayJingle");
        });
    }

    private IEnumerator DelayJingle()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        PlayJingle();
    }


    private IEnumerator ReadyPaperEffect()
    {
        yield return new WaitForSecondsRealtime(0.5f);

        ParticleSystem papers = Instantiate(PaperEffect);

        papers.transform.position =  new Vector3(960, 10, -50);

        Renderer[] renderers = papers.GetComponents<Renderer>();

        foreach (Renderer rend in renderers)
        {
            // 100 above the canvas base draws over all eight cards, whose orders reach base+80.
            rend.sortingOrder = CanvasSortingOrder + 100;
        }
    }

    private IEnumerator ReadyReturnTitle()
    {
        yield return new WaitForSecondsRealtime(0.5f);

        FinishAllAnimation = true;
    }


    private void PlayJingle()
    {
        SoundManager.GetSoundManager().PlayBgmIfNeed(BgmName.Jingle, false);
        // The callback passed to PlayBgmNext starts ReadyReturnTitle, which raises
        // FinishAllAnimation half a second later.
        SoundManager.GetSoundManager().PlayBgmNext(BgmName.Title, () =>
        {
            StartCoroutine("ReadyReturnTitle");
        });
    }


    private void LoadPrefabFromAssetBundle()
    {
        // Prefabs are loaded once in Start; the steps instantiate copies of them.
        DialogAnim = AssetLoader.Load<Animator>("ingame/clear_dialog");
        LogoAnim = AssetLoader.Load<Animator>("ingame/clear_logo");
        PaperEffect = AssetLoader.Load<ParticleSystem>("ingame/particle_paper");
        Particle = AssetLoader.Load<ParticleSystem>("ingame/particle_shine_clear");
    }
}
