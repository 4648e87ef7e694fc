/*
 * Runs a stage-select screen of ten pages with ten stage slots each, shown as a two-column,
 * five-row grid with a cursor over it. Update reads input each frame. Edge moves and number keys
 * change the page, which runs a fade-and-scroll transition on the right page and, at
 * difficulty-tier boundaries, a fade on the left panel. Other directional input queues cursor
 * moves as actions, run one per frame, each driving a short DOTween. Awake places the cursor on
 * the first-cleared, last-cleared or last-selected stage, and it must read those save values
 * before resetting them. Confirming saves the choice and loads the tutorial or gameplay scene;
 * cancelling hands control back to the title canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class SelectStageDialog : MonoBehaviour
{
    [SerializeField]
    private Image MenuCursor;

    [SerializeField]
    private Canvas TitleCanvas;
    [SerializeField]
    private Canvas SelectStageCanvas;
    [SerializeField]
    private Text ClearNum;
    [SerializeField]
    private GameObject ClearNumParent;

    [SerializeField]
    private HorizontalLayoutGroup LeftTitleLayoutGroup;
    [SerializeField]
    private Text LeftTitleText;
    [SerializeField]
    private Text SuitDescriptionText;

    [SerializeField]
    private GameObject LeftStar_1;
    [SerializeField]
    private GameObject LeftStar_2;
    [SerializeField]
    private GameObject LeftStar_3;
    [SerializeField]
    private GameObject LeftStar_4;
    [SerializeField]
    private GameObject LeftStar_5;
    [SerializeField]
    private GameObject LeftStar_6;
    [SerializeField]
    private GameObject LeftTrophy;
    [SerializeField]
    private Text BestTimeText;
    [SerializeField]
    private Text HighScoreText;
    [SerializeField]
    private GameObject RightPageParent;
    [SerializeField]
    private Image LeftFade;
    [SerializeField]
    private Image RightFade;
    [SerializeField]
    private GameObject PageDotParent;
    /// <summary>
    /// Both sprites are loaded in PrepairPageDot; UpdatePageDot gives NowPageDot to the dot of the
    /// current page and Dot to the rest.
    /// </summary>
    private Sprite NowPageDot;
    private Sprite Dot;

    private InputManager inputManager;
    private SavedataManager savedataManager;
    /// <summary>
    /// Page index from 0 to 9. MaxPageNum is used both as the page count and as the number of slots
    /// per page, so stage n sits on page (n - 1) / 10.
    /// </summary>
    private int NowPageNum = 0;
    private const int MaxPageNum = 10;

    /// <summary>
    /// Right-page transition phases: fade-out runs first, then fade-in. While either is set, Update
    /// handles only the rapid left/right presses.
    /// </summary>
    private bool IsFadeIn = false;
    private bool IsFadeOut = false;
    private const float FadeMoveDuration = 0.3f;
    private DG.Tweening.Tween FadeInTween = null;
    private DG.Tweening.Tween ScrollInTween = null;

    /// <summary>
    /// Set while the left overlay is fading to opaque, so a second page step cannot start another
    /// left fade-out on top of it.
    /// </summary>
    private bool IsLeftFadeOut = false;
    private const float LeftFadeDuration = 0.2f;
    private DG.Tweening.Tween LeftFadeInTween = null;

    /// <summary>
    /// Cursor column (0 to 1) and row (0 to 4), used as indexes into MenuCursorPositionsX and
    /// MenuCursorPositionsY.
    /// </summary>
    private int MenuCursorNumX = 0;
    private int MenuCursorNumY = 0;
    private List<Image> DotLists = new List<Image>();
    private List<Image> StageList = new List<Image>();

    /// <summary>
    /// True from the start of a queued cursor tween until its OnComplete. Update skips the queue
    /// and new input while it is set.
    /// </summary>
    private bool IsCursorAction = false;
    private float AnimDuration = 0.08f;
    private int AllMenuNumX = 2;
    private int[] MenuCursorPositionsX = new int[] { -100, 190 };
    private int AllMenuNumY = 5;
    private int[] MenuCursorPositionsY = new int[] { -82, -162, -242, -322, -402 };
    /// <summary>
    /// Update invokes at most one of these per frame, and only when no cursor tween is running, so
    /// a move read from input starts on a later frame.
    /// </summary>
    private Queue<Action> CursorActionQueue = new Queue<Action>();
    /// <summary>
    /// PriorNum counts interrupting moves and is cleared when the cursor tween finishes.
    /// priorWaitTime only counts down after that, so normal movement waits 10 frames after an
    /// interrupt.
    /// </summary>
    private int PriorNum = 0;
    private int priorWaitTime = 0;

    /// <summary>
    /// Key-repeat timer: -1 means no repeat, a key press sets it to 20, and Update counts it down.
    /// At exactly 0, a held key moves the cursor again.
    /// </summary>
    private const int EnableGetKeyTime = 20;
    private int getKeyTime = -1;

    /// <summary>
    /// Frames after this component starts during which confirm in UpdateButton is ignored. It
    /// counts down on every Update, even while the title canvas is showing.
    /// </summary>
    public int keyInputRejectTime = 50;

    /// <summary>
    /// The running cursor tween, or null when idle. A non-null value sends Update into the
    /// interrupt path.
    /// </summary>
    private DG.Tweening.Tween now_tween = null;
    private DG.Tweening.Tween ClearNumTween = null;

    private bool isSceneLoading = false;

    /// <summary>
    /// Page-step requests set by cursor handling and consumed by MovePage on the next Update.
    /// isDirectionRight and mashingButton_cursorPos record the first step's direction and the net
    /// presses made during a transition.
    /// </summary>
    private bool isNextPage = false;
    private bool isPreviousPage = false;
    private bool isDirectionRight = false;
    private int mashingButton_cursorPos = 0;

    private bool IsFade { get { return IsFadeIn || IsFadeOut; } }
    private int StageNum
    {
        // Stage numbers are 1-based and run down each column of five first. For example, page 2
        // with cursor column 1, row 3 gives 2*10 + 1*5 + 3 + 1 = 29.
        get { return (NowPageNum * MaxPageNum + (MenuCursorNumX * AllMenuNumY) + MenuCursorNumY + 1); }
    }

    /// <summary>
    /// Unity calls Awake before the first OnEnable, so the page and cursor are already set here. On
    /// later enables, such as returning from the title, this re-slides the clear count, snaps the
    /// cursor and refreshes the texts.
    /// </summary>
    void OnEnable()
    {
        // Each enable creates a new tween, and BackTitleMenu kills it.
        ClearNumTween = ClearNumParent.transform.DOLocalMoveX(-1000, 0.5f).SetDelay(0.525f);
        MenuCursor.transform.localPosition = new Vector3(MenuCursorPositionsX[MenuCursorNumX], MenuCursorPositionsY[MenuCursorNumY], 0);
        UpdateTimeAndScore();
        UpdateLeftTitle();
        ChangeFooter();
    }

    void Awake()
    {
        inputManager = InputManager.GetInputManager();
        inputManager.SetShowInputLog(false);

        savedataManager = SavedataManager.GetSavedataManager();
        // Shows the count of cleared stages among stages 1 to 100, followed by a separator.
        ClearNum.text = GetClearStageNum().ToString() + " / ";
        for (int i = 0; i < MaxPageNum; i++)
        {
            // Slots are found by the names stage_0 to stage_9. The list index is the slot index
            // that StageNum and SetMedal use.
            StageList.Add(RightPageParent.transform.Find("stage_" + i).GetComponent<Image>());
        }

        SetPageOnAwake();
        UpdateStageName();
        SetMedal();

        // The resets must come after SetPageOnAwake and SetMedal, which both read the first and
        // last clear. Resetting earlier would lose the page jump and the medal animation.
        savedataManager.ResetFirstClear();
        savedataManager.ResetLastClear();

        PrepairPageDot();
        UpdatePageDot();
    }

    /// <summary>
    /// Chooses the stage to focus: the first clear, else the last clear, else the last selected
    /// stage, with -1 meaning none. It then splits that stage number into page, column and row.
    /// </summary>
    private void SetPageOnAwake()
    {
        int firstClearStageNum = savedataManager.GetFirstClear();

        //初のクリアステージが存在しなかったら直近クリアしたステージを表示（存在しなかったら前回選択したステージが存在しているはず）
        if (firstClearStageNum == -1)
        {
            firstClearStageNum = savedataManager.GetLastClear();
        }
        else
        {
            // The achievement check runs only when a stage has just been cleared for the first
            // time.
            AchievementChecker.CheckStageClearStateAchievement();
        }
        if (firstClearStageNum == -1)
        {
            firstClearStageNum = savedataManager.GetLastSelectStage();
        }
        // Example: stage 29 gives page 28 / 10 = 2 and index 8, so column 8 / 5 = 1 and row 8 % 5
        // = 3, matching StageNum.
        NowPageNum = (firstClearStageNum - 1) / MaxPageNum;
        int cursorIndex = (firstClearStageNum - 1) % MaxPageNum;
        MenuCursorNumX = cursorIndex / AllMenuNumY;
        MenuCursorNumY = cursorIndex % AllMenuNumY;
    }

    private void PrepairPageDot()
    {
        NowPageDot = AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_0");
        Dot = AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_1");

        // Dots are placed 30 units apart from the parent's origin, so page i sits at x = 30 * i.
        int SPACE = 30;
        for (int i = 0; i < MaxPageNum; i++)
        {
            GameObject obj = new GameObject("dot_" + i);
            Image image = obj.AddComponent<Image>();
            image.rectTransform.sizeDelta = new Vector2(21, 21);
            int targetX = i * SPACE;

            obj.transform.SetParent(PageDotParent.transform);
            image.transform.localPosition = new Vector3(targetX, 0.0f, 0.0f);
            // SetParent keeps the world transform by default, so position and scale are set in
            // local space afterwards.
            image.transform.localScale = Vector3.one;

            DotLists.Add(image);
        }
    }

    /// <summary>
    /// Plays a medal animation on the slot of a newly or recently cleared stage, then sets every
    /// other slot's static medal from its clear flag for the current page.
    /// </summary>
    private void SetMedal()
    {
        int clearStage = savedataManager.GetFirstClear();

        if (clearStage != -1)
        {
            // Keeps only the slot index and drops the page. For example, stage 29 becomes slot 8.
            clearStage = (clearStage - 1) % MaxPageNum;
            Image stageImage = StageList[clearStage];

            var medalImageData = AssetLoader.Load<GameObject>("start/start_clear_medal_new");
            var medal = GameObject.Instantiate(medalImageData, stageImage.transform).GetComponent<Animator>();
            medal.name = "medal";
            medal.enabled = true;
            medal.Play("start_clear_medal_new");

            SoundManager.GetSoundManager().PlaySe(SeName.LevelClear);
        }
        else
        {
            // Runs only when there is no first clear. A last clear gets the plain medal animation
            // without the sound.
            clearStage = savedataManager.GetLastClear();
            if (clearStage != -1)
            {
                clearStage = (clearStage - 1) % MaxPageNum;
                Image stageImage = StageList[clearStage];

                var medalImageData = AssetLoader.Load<GameObject>("start/start_clear_medal");
                var medal = GameObject.Instantiate(medalImageData, stageImage.transform).GetComponent<Animator>();
                medal.name = "medal";
                medal.enabled = true;
                medal.Play("start_clear_medal");
            }
        }

        //ステージメダルを進めていく
        for (int i = 0; i < MaxPageNum; i++)
        {
            // The animated slot hides its static child. Transform.Find is case-sensitive, so
            // "Medal" is the static image and "medal" is the instance created above.
            if (i == clearStage)
            {
                StageList[i].transform.Find("Medal").gameObject.SetActive(false);
            }
            else
            {
                // Removes an animated medal left from an earlier call before the slot shows its
                // static state.
                var medalTransform = StageList[i].transform.Find("medal");
                if (medalTransform != null)
                {
                    medalTransform.GetComponent<Animator>().enabled = false;
                    Destroy(medalTransform.gameObject);
                }

                // Stage number of slot i on the current page. For example, page 3, slot 4 gives
                // stage 35.
                int slotStageNum = NowPageNum * MaxPageNum + (i + 1);

                bool isCleared = savedataManager.GetClearFlag(slotStageNum);
                StageList[i].transform.Find("Medal").gameObject.SetActive(isCleared);
            }
        }
    }

    /// <summary>
    /// Per-frame input router. Timers tick first, then page changes, then transition mashing, then
    /// the cursor-tween interrupt path, the action queue, confirm/cancel and normal movement. Each
    /// stage returns early so that only one of them acts in a frame.
    /// </summary>
    void Update()
    {
        if (isSceneLoading)
        {
            return;
        }

        // Both counters tick before the title-canvas check, so they keep running while the title
        // is shown.
        if (keyInputRejectTime > 0) { keyInputRejectTime--; }
        if (getKeyTime > 0) { getKeyTime--; }

        // Releasing either vertical key, or holding both, cancels any key repeat.
        if (inputManager.GetKeyUp(InputManager.Key.Up) ||
            inputManager.GetKeyUp(InputManager.Key.Down) ||
            (inputManager.GetKey(InputManager.Key.Up) && inputManager.GetKey(InputManager.Key.Down)))
        {
            getKeyTime = -1;
        }

        if (PriorNum == 0 && priorWaitTime > 0) { priorWaitTime--; }

        // While the title canvas is active, this screen ignores selection input.
        if (TitleCanvas.gameObject.activeInHierarchy) { return; }

        //ページ遷移アニメーション処理
        //新しく正しいNowPageNumが入っている前提
        if (MovePage()) { return; }
        //ページ遷移要求受付
        if (JumpPage()) { return; }

        // During a page transition, each Left or Right key press snaps the cursor column instead
        // of tweening it, and confirm and normal movement are blocked.
        if (IsFade)
        {
            if (!isSceneLoading)
            {
                if (inputManager.GetKeyDown(InputManager.Key.Left) || inputManager.GetKey(InputManager.Key.Left))
                {
                    if (inputManager.GetKeyDown(InputManager.Key.Left))
                    {
                        // This is read before the column changes: a press while the cursor is in
                        // the left column requests another page step, which MovePage applies on
                        // the next frame.
                        isPreviousPage = MenuCursorNumX == 0;

                        mashingButton_cursorPos -= 1;
                        // The parity of the net press count picks the column. After a first step
                        // left (count -1, column 1), another Left gives -2, an even count, so the
                        // cursor goes to column 0. A third Left gives -3 and column 1, and it also
                        // requests the next page step.
                        if (Mathf.Abs(mashingButton_cursorPos) % 2 == 1)
                        {
                            MenuCursorNumX = isDirectionRight ? 0 : AllMenuNumX - 1;
                        }
                        else
                        {
                            MenuCursorNumX = isDirectionRight ? AllMenuNumX - 1 : 0;
                        }
                        MenuCursor.transform.localPosition = new Vector3(MenuCursorPositionsX[MenuCursorNumX], MenuCursorPositionsY[MenuCursorNumY], 0);

                        return;
                    }
                }
            }

            if (!isSceneLoading)
            {
                if (inputManager.GetKeyDown(InputManager.Key.Right) || inputManager.GetKey(InputManager.Key.Right))
                {
                    if (inputManager.GetKeyDown(InputManager.Key.Right))
                    {
                        isNextPage = MenuCursorNumX == AllMenuNumX - 1;

                        mashingButton_cursorPos += 1;
                        if (Mathf.Abs(mashingButton_cursorPos) % 2 == 1)
                        {
                            MenuCursorNumX = isDirectionRight ? 0 : AllMenuNumX - 1;
                        }
                        else
                        {
                            MenuCursorNumX = isDirectionRight ? AllMenuNumX - 1 : 0;
                        }
                        MenuCursor.transform.localPosition = new Vector3(MenuCursorPositionsX[MenuCursorNumX], MenuCursorPositionsY[MenuCursorNumY], 0);

                        return;
                    }
                }
            }
            // Nothing else runs until the transition ends.
            return;
        }
        // Outside a transition, the press counter starts again from zero.
        mashingButton_cursorPos = 0;

        // A cursor tween is still running. New direction presses interrupt it, and confirm waits
        // until the cursor has nearly arrived.
        if (now_tween != null)
        {
            if (MoveCursorWithKeyInPrior()) { return; }
            if (inputManager.GetKeyDown(InputManager.Key.A) ||
                inputManager.GetKeyDown(InputManager.Key.SubA))
            {
                // Example: 0.08 * 0.8 = 0.064 s. If the tween has run for 0.03 s, selection waits
                // 0.034 s.
                float Delay = (AnimDuration * 0.8f - now_tween.fullPosition);
                if (Delay < 0) { Delay = 0; }
                StartCoroutine(DelayUpdateButton(Delay));
                return;
            }
            if (inputManager.GetKeyDown(InputManager.Key.B) ||
                inputManager.GetKeyDown(InputManager.Key.Plus) ||
                inputManager.GetKeyDown(InputManager.Key.Minus))
            {
                if (!isSceneLoading) BackTitleMenu();
            }
        }

        // Nothing below runs until the current cursor tween finishes.
        if (IsCursorAction) { return; }

        if (CursorActionQueue.Count > 0)
        {
            CursorActionQueue.Dequeue().Invoke();
            return;
        }

        if (UpdateButton()) { return; }

        // After an interrupting move, normal (held-key) movement waits until priorWaitTime reaches
        // zero.
        if (PriorNum != 0 || priorWaitTime != 0) { return; }
        MoveCursorWithKey();
    }

    /// <summary>
    /// Confirm starts the stage under the cursor, and cancel returns to the title. It returns true
    /// only when confirm was accepted.
    /// </summary>
    private bool UpdateButton()
    {
        if (inputManager.GetKeyDown(InputManager.Key.A) ||
            inputManager.GetKeyDown(InputManager.Key.SubA))
        {
            if (!isSceneLoading && keyInputRejectTime == 0)
            {
                SoundManager.GetSoundManager().PlaySe(SeName.LevelStart);
                // The cursor alpha flashes up and back, and the scene loads only after both fades
                // finish. isSceneLoading is set at once, so Update ignores all input meanwhile.
                MenuCursor.DOFade(1, 0.15f).OnComplete(() => {
                    MenuCursor.DOFade(0.7058824f, 0.15f).OnComplete(() => {
                        LoadGameScene(StageNum);
                    });
                });
                isSceneLoading = true;
                return true;
            }
        }

        if (inputManager.GetKeyDown(InputManager.Key.B) ||
                inputManager.GetKeyDown(InputManager.Key.Plus) ||
                inputManager.GetKeyDown(InputManager.Key.Minus))
        {
            if (!isSceneLoading) BackTitleMenu();
        }
        return false;
    }

    /// <summary>
    /// The delayed confirm used while the cursor is still moving. The sound and the loading flag
    /// come first, so no further input is read during the wait.
    /// </summary>
    private System.Collections.IEnumerator DelayUpdateButton(float delay)
    {
        SoundManager.GetSoundManager().PlaySe(SeName.LevelStart);
        isSceneLoading = true;
        yield return new WaitForSeconds(delay);
        MenuCursor.DOFade(1, 0.15f).OnComplete(() => {
            MenuCursor.DOFade(0.7058824f, 0.15f).OnComplete(() => {
                LoadGameScene(StageNum);
            });
        });

    }

    /// <summary>
    /// Handles normal cursor movement. Horizontal input is checked first and, if it moves, ends the
    /// call, so one frame never moves the cursor both ways.
    /// </summary>
    private void MoveCursorWithKey()
    {
        bool isTweening = false;

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Left) ||
                (inputManager.GetKey(InputManager.Key.Left) && getKeyTime == 0))
            {
                // Only a fresh press in the left column changes the page. The cursor column is set
                // to the right column here, but the cursor itself is drawn there only when the
                // right fade-out completes.
                if (MenuCursorNumX == 0 && inputManager.GetKeyDown(InputManager.Key.Left))
                {
                    MenuCursorNumX = AllMenuNumX - 1;
                    isPreviousPage = true;
                    isDirectionRight = false;
                    mashingButton_cursorPos--;
                    return;
                }
                else
                {
                    // Wraps the column: (0 + 2 - 1) % 2 = 1 and (1 + 2 - 1) % 2 = 0.
                    MenuCursorNumX = (MenuCursorNumX + AllMenuNumX - 1) % AllMenuNumX;
                    isTweening = true;
                }

                //リピートを間引く
                if (inputManager.GetKeyDown(InputManager.Key.Left))
                {
                    getKeyTime = EnableGetKeyTime;
                }

                // Reaching the left column stops repetition, so holding Left never triggers a page
                // step.
                if (MenuCursorNumX == 0) { getKeyTime = -1; }

            }
        }

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Right) ||
                (inputManager.GetKey(InputManager.Key.Right) && getKeyTime == 0))
            {
                // A fresh press in the right column steps to the next page and places the cursor
                // in column 0.
                if (MenuCursorNumX == AllMenuNumX - 1 && inputManager.GetKeyDown(InputManager.Key.Right))
                {
                    MenuCursorNumX = 0;
                    isNextPage = true;
                    mashingButton_cursorPos++;
                    isDirectionRight = true;
                    return;
                }
                else
                {
                    MenuCursorNumX = (MenuCursorNumX + 1) % AllMenuNumX;
                    isTweening = true;
                }

                //リピートを間引く
                if (inputManager.GetKeyDown(InputManager.Key.Right))
                {
                    getKeyTime = EnableGetKeyTime;
                }

                // Reaching the right column stops repetition.
                if (MenuCursorNumX == AllMenuNumX - 1) { getKeyTime = -1; }
            }
        }

        if (isTweening == true)
        {
            CursorActionQueue.Enqueue(() =>
            {
                IsCursorAction = true;
                //SE再生
                SoundManager.GetSoundManager().PlaySe(SeName.LevelCursor);
                // Time and score are refreshed only when the cursor arrives, because StageNum has
                // already changed to the new slot.
                now_tween = MenuCursor.transform.DOLocalMoveX(MenuCursorPositionsX[MenuCursorNumX], AnimDuration).OnComplete(() =>
                {
                    now_tween = null;
                    IsCursorAction = false;
                    UpdateTimeAndScore();
                    PriorNum = 0;
                });
            });
            return;
        }

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Up) ||
                (inputManager.GetKey(InputManager.Key.Up) && getKeyTime == 0))
            {
                // A fresh press wraps the row, for example (0 + 5 - 1) % 5 = 4. A held key stops
                // at the edge rows because getKeyTime becomes -1 there.
                MenuCursorNumY = (MenuCursorNumY + AllMenuNumY - 1) % AllMenuNumY;
                isTweening = true;

                //リピートを間引く
                if (inputManager.GetKeyDown(InputManager.Key.Up))
                {
                    getKeyTime = EnableGetKeyTime;
                }

                if (MenuCursorNumY == 0) { getKeyTime = -1; }

            }
        }

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Down) ||
                (inputManager.GetKey(InputManager.Key.Down) && getKeyTime == 0))
            {
                MenuCursorNumY = (MenuCursorNumY + 1) % AllMenuNumY;
                isTweening = true;

                //リピートを間引く
                if (inputManager.GetKeyDown(InputManager.Key.Down))
                {
                    getKeyTime = EnableGetKeyTime;
                }

                if (MenuCursorNumY == AllMenuNumY - 1) { getKeyTime = -1; }

            }
        }

        if (isTweening == true)
        {
            CursorActionQueue.Enqueue(() =>
            {
                IsCursorAction = true;
                //SE再生
                SoundManager.GetSoundManager().PlaySe(SeName.LevelCursor);
                now_tween = MenuCursor.transform.DOLocalMoveY(MenuCursorPositionsY[MenuCursorNumY], AnimDuration).OnComplete(() =>
                {
                    now_tween = null;
                    IsCursorAction = false;
                    UpdateTimeAndScore();
                    PriorNum = 0;
                });
            });
        }
    }

    /// <summary>
    /// Handles a fresh direction press while the cursor is still tweening. It wraps within the grid
    /// without changing the page, and it replaces the running tween. It returns true when it queued
    /// a move.
    /// </summary>
    private bool MoveCursorWithKeyInPrior()
    {
        bool isTweening = false;

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Left))
            {
                MenuCursorNumX = (MenuCursorNumX + AllMenuNumX - 1) % AllMenuNumX;
                isTweening = true;
                getKeyTime = EnableGetKeyTime;
            }
        }

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Right))
            {
                MenuCursorNumX = (MenuCursorNumX + 1) % AllMenuNumX;
                isTweening = true;
                getKeyTime = EnableGetKeyTime;
            }
        }

        if (isTweening == true)
        {
            CursorActionQueue.Enqueue(() =>
            {
                IsCursorAction = true;
                // The old tween is killed without running its OnComplete, so IsCursorAction stays
                // true until the replacement finishes.
                now_tween.Kill();
                now_tween = null;
                PriorNum++;
                // A 10-frame wait before normal movement.
                priorWaitTime = 10;
                //SE再生
                SoundManager.GetSoundManager().PlaySe(SeName.LevelCursor);
                now_tween = MenuCursor.transform.DOLocalMoveX(MenuCursorPositionsX[MenuCursorNumX], AnimDuration).OnComplete(() =>
                {
                    now_tween = null;
                    IsCursorAction = false;
                    UpdateTimeAndScore();
                    PriorNum = 0;
                });
            });
            return true;
        }

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Up))
            {
                MenuCursorNumY = (MenuCursorNumY + AllMenuNumY - 1) % AllMenuNumY;
                isTweening = true;
                getKeyTime = EnableGetKeyTime;
            }
        }

        if (!isSceneLoading)
        {
            if (inputManager.GetKeyDown(InputManager.Key.Down))
            {
                MenuCursorNumY = (MenuCursorNumY + 1) % AllMenuNumY;
                isTweening = true;
                getKeyTime = EnableGetKeyTime;
            }
        }

        if (isTweening == true)
        {
            CursorActionQueue.Enqueue(() =>
            {
                IsCursorAction = true;
                now_tween.Kill();
                now_tween = null;
                PriorNum++;
                priorWaitTime = 10;
                //SE再生
                SoundManager.GetSoundManager().PlaySe(SeName.LevelCursor);
                now_tween = MenuCursor.transform.DOLocalMoveY(MenuCursorPositionsY[MenuCursorNumY], AnimDuration).OnComplete(() =>
                {
                    now_tween = null;
                    IsCursorAction = false;
                    UpdateTimeAndScore();
                    PriorNum = 0;
                });
            });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies page-step requests, wrapping between pages 0 and 9. It always returns false, so
    /// Update still checks the number keys in the same frame.
    /// </summary>
    private bool MovePage()
    {
        if (!isSceneLoading)
        {
            //前ページ
            if (isPreviousPage)
            {
                isPreviousPage = false;
                NowPageNum--;
                if (NowPageNum < 0) { NowPageNum = 9; }
                RefreshByMovePage(false);
            }

            //次ページ
            if (isNextPage)
            {
                isNextPage = false;
                NowPageNum++;
                if (NowPageNum >= MaxPageNum) { NowPageNum = 0; }
                RefreshByMovePage(true);
            }
        }
        return false;
    }

    /// <summary>
    /// Number keys jump to a page. The loop relies on the ten enum values following Key1, so the
    /// offset from Key1 gives the page: Key1 plus 2 is page 2.
    /// </summary>
    private bool JumpPage()
    {
        for (InputManager.Key key = InputManager.Key.Key1; key <= InputManager.Key.Key1 + (MaxPageNum - 1); key++)
        {
            if (inputManager.GetKeyDown(key))
            {
                if (!isSceneLoading)
                {
                    int nextPageNum = (int)key - (int)InputManager.Key.Key1;
                    if (NowPageNum == nextPageNum) { return false; }
                    // Jumping to a higher page scrolls the current page out to the left, just as a
                    // next-page step does.
                    bool isLeft = NowPageNum < nextPageNum;
                    NowPageNum = nextPageNum;
                    RefreshByMovePage(isLeft);
                    return true;
                }
                // A key pressed while a scene is loading is ignored.
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts a page transition or redirects one in progress. isLeft is true when moving to a
    /// higher page.
    /// </summary>
    private void RefreshByMovePage(bool isLeft)
    {
        SoundManager.GetSoundManager().PlaySe(SeName.OptionTab);
        // When idle, this starts the fade-out and scroll-out. When already fading in, it restarts
        // the fade-in and scroll-in with the new page. While still fading out, the right page is
        // left alone because the coming fade-in uses the current NowPageNum.
        if (!IsFade)
        {
            IsFadeOut = true;
            IsFadeIn = false;
            FadeInTween = null;
            ScrollInTween = null;
            LeftFadeInTween = null;
            FadeOutRightImage();
            ScrollOutRightPage(isLeft);
        }
        else if (IsFadeIn)
        {
            FadeInRightImage();
            ScrollInRightPage(!isLeft);
        }

        // Without a running left fade-in, the left panel may fade out. Otherwise its content is
        // updated at once and the fade-in restarts.
        if (LeftFadeInTween == null)
        {
            FadeOutLeftImage(!isLeft);
        }
        else
        {
            //フェードアウトしない場合は裏でセットしておく
            UpdateLeftTitle();
            FadeInLeftImage(!isLeft);
        }
    }

    /// <summary>
    /// Fades the left panel out only when the step crosses a tier boundary. Tiers are page 0
    /// (Easy), pages 1 to 2 (Normal) and pages 3 to 9 (Hard). NowPageNum is already the new page,
    /// and is_left is true for a move to a lower page.
    /// </summary>
    private void FadeOutLeftImage(bool is_left)
    {
        if (IsLeftFadeOut) { return; }

        // Example: page 1 reached from page 2 (is_left true) stays in Normal and returns, while
        // page 1 reached from page 0 fades. Page 9 fades only when reached downward, which is the
        // wrap from page 0.
        switch (NowPageNum)
        {
            case 0:
                break;
            case 1:
                if (is_left) { return; }
                break;
            case 2:
                if (!is_left) { return; }
                break;
            case 3:
                if (is_left) { return; }
                break;
            case 9:
                if (!is_left) { return; }
                break;
            default:
                return;
        }

        LeftFade.color = new Color(1, 1, 1, 0);
        IsLeftFadeOut = true;
        // The title is swapped in OnComplete, while the overlay is fully opaque.
        LeftFade.DOFade(1, LeftFadeDuration).OnComplete(() => {
            IsLeftFadeOut = false;
            FadeInLeftImage(is_left);
            UpdateLeftTitle();
        });
    }

    /// <summary>
    /// Fades the right overlay to opaque over 0.3 s, then snaps the cursor, switches to the fade-in
    /// phase and starts the fade-in.
    /// </summary>
    private void FadeOutRightImage()
    {
        RightFade.color = new Color(1, 1, 1, 0);
        RightFade.DOFade(1, FadeMoveDuration).OnComplete(() =>
        {
            MenuCursor.transform.localPosition = new Vector3(MenuCursorPositionsX[MenuCursorNumX], MenuCursorPositionsY[MenuCursorNumY], 0);
            IsFadeOut = false;
            IsFadeIn = true;
            FadeInRightImage();
        });
    }
    /// <summary>
    /// Uses the same tier-boundary table as FadeOutLeftImage. If this page is not a boundary and a
    /// fade-in is already running, that fade-in is left to finish.
    /// </summary>
    private void FadeInLeftImage(bool is_from_left)
    {
        bool isFadeTarget = false;
        switch (NowPageNum)
        {
            case 0:
                isFadeTarget = true;
                break;
            case 1:
                if (!is_from_left) { isFadeTarget = true; }
                break;
            case 2:
                if (is_from_left) { isFadeTarget = true; }
                break;
            case 3:
                if (!is_from_left) { isFadeTarget = true; }
                break;
            case 9:
                if (is_from_left) { isFadeTarget = true; }
                break;
            default:
                break;
        }

        if (!isFadeTarget && LeftFadeInTween != null) { return; }

        if (LeftFadeInTween != null)
        {
            LeftFadeInTween.Kill();
            LeftFadeInTween = null;
        }

        // Restarts from fully opaque, so a restarted fade-in hides the content swap.
        LeftFade.color = new Color(1, 1, 1, 1);
        LeftFadeInTween = LeftFade.DOFade(0, FadeMoveDuration).OnComplete(() =>
        {
            LeftFadeInTween = null;
        });
    }

    /// <summary>
    /// Clears the right overlay over 0.2 s. The page dots are updated first, while the overlay is
    /// still opaque. Clearing IsFadeIn at the end is what ends the transition for Update.
    /// </summary>
    private void FadeInRightImage()
    {
        if (FadeInTween != null)
        {
            FadeInTween.Kill();
            FadeInTween = null;
        }
        UpdatePageDot();
        RightFade.color = new Color(1, 1, 1, 1);
        FadeInTween = RightFade.DOFade(0, LeftFadeDuration).OnComplete(() =>
        {
            FadeInTween = null;
            IsFadeIn = false;
        });
    }

    /// <summary>
    /// Slides the right page 630 units off to one side, then brings the new page in from the
    /// opposite side.
    /// </summary>
    private void ScrollOutRightPage(bool isToLeft)
    {
        // Example: for a next-page step, isToLeft is true, so the page moves to x = -630 and then
        // re-enters from +630.
        RightPageParent.transform.DOLocalMoveX((isToLeft ? -1 : 1) * 630, FadeMoveDuration).OnComplete(() =>
        {
            ScrollInRightPage(!isToLeft);
            UpdateLeftTitle();
        });
    }

    /// <summary>
    /// Refreshes the slot labels, medals and time/score for the current page, then slides the page
    /// from ±630 to 0. A running scroll-in is killed first so that a redirected transition starts
    /// cleanly.
    /// </summary>
    private void ScrollInRightPage(bool isFromLeft)
    {
        if (ScrollInTween != null)
        {
            ScrollInTween.Kill();
            ScrollInTween = null;
        }
        UpdateStageName();
        SetMedal();
        UpdateTimeAndScore();
        Vector3 pos = RightPageParent.transform.localPosition;
        pos.x = (isFromLeft ? -1 : 1) * 630;
        RightPageParent.transform.localPosition = pos;
        ScrollInTween = RightPageParent.transform.DOLocalMoveX(0, FadeMoveDuration).OnComplete(() =>
        {
            ScrollInTween = null;
        });
    }

    /// <summary>
    /// Numbers are counted within each tier. Page 0 shows 1 to 10, page 1 shows 1 to 10, page 2
    /// shows 11 to 20 (offset 10), page 3 shows 1 to 10 and page 9 shows 61 to 70 (offset 30).
    /// </summary>
    private void UpdateStageName()
    {
        for (int i = 0; i < MaxPageNum; i++)
        {
            int tierOffset = 0;
            switch (NowPageNum)
            {
                case 0:
                    tierOffset = 0;
                    break;
                case 1:
                case 2:
                    tierOffset = MaxPageNum;
                    break;
                default:
                    tierOffset = 30;
                    break;
            }

            StageList[i].GetComponentInChildren<Text>().text = "No." + (NowPageNum * MaxPageNum + (1 + i) - tierOffset);
        }
    }

    private void UpdatePageDot()
    {
        for (int i = 0; i < MaxPageNum; i++)
        {
            Image dot = DotLists[i];
            Sprite sprite = (i == NowPageNum ? NowPageDot : Dot);
            dot.sprite = sprite;
        }
    }

    /// <summary>
    /// Saves the current stage as the last selected one and restores the static medals. The canvas
    /// swap is queued, so it runs on a later Update after any cursor tween has finished.
    /// </summary>
    private void BackTitleMenu()
    {
        savedataManager.SetLastSelectStage(StageNum);
        savedataManager.ConfirmSave();

        for (int i = 0; i < MaxPageNum; i++)
        {
            var medalTransform = StageList[i].transform.Find("medal");
            if (medalTransform != null)
            {
                medalTransform.GetComponent<Animator>().enabled = false;
                Destroy(medalTransform.gameObject);
                StageList[i].transform.Find("Medal").gameObject.SetActive(true);
            }
        }

        // Once the title canvas is active, Update returns early, so this screen goes idle.
        CursorActionQueue.Enqueue(() =>
        {
            ClearNumTween.Kill();

            SoundManager.GetSoundManager().PlaySe(SeName.SystemCancel);
            SelectStageCanvas.gameObject.SetActive(false);
            TitleCanvas.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Saves the choice, prepares the deck for the stage, and loads the tutorial until it has been
    /// finished.
    /// </summary>
    private void LoadGameScene(int stage_num)
    {
        savedataManager.SetLastSelectStage(stage_num);
        savedataManager.ConfirmSave();

        LevelCardDealer cardDealer = new LevelCardDealer();
        cardDealer.SetDeck(stage_num);

        //チュートリアルが終わっていなければ、チュートリアル画面に行く
        if (!savedataManager.GetFinishTutorial())
        {
            SceneLoader.GetSceneLoader().LoadSceneWithFade("Tutorial");
        }
        else
        {
            SceneLoader.GetSceneLoader().LoadSceneWithFade("GamePlay");
        }
    }

    /// <summary>
    /// Shows the best time as mm:ss with minutes capped at 99. For example, 125.7 s gives 2.095
    /// minutes and 5.7 seconds, shown as "02:05".
    /// </summary>
    private void UpdateTimeAndScore()
    {
        //タイムの表示（よみがき仕様、分秒を取り、分をフォーマット、秒をフォーマット、：でつなげて画面に反映させる）
        float time = savedataManager.GetBestClearTime(StageNum);
        float second = time % 60;
        float minutes = time / 60;
        if (minutes > 99f) { minutes = 99f; }
        string timeToString = (minutes < 10.0f ? "0" + Mathf.Floor(minutes) : Mathf.Floor(minutes).ToString()) + ":" + (second < 10.0f ? "0" + Mathf.Floor(second) : Mathf.Floor(second).ToString());
        //スコアの表示
        int score = savedataManager.GetBestScore(StageNum);

        //表示ルール
        //タイムは5999なら-- : --表示
        //スコアは0なら----
        if (time == 5999.0f)
        {
            //データが無い際は-- : - - の表記[スペースはASCII1/4の大きさの必要あり]
            timeToString = "-- : --";
        }
        // The 5999 check above replaced the formatted value when the stage has no stored time.
        BestTimeText.text = timeToString; //タイムを表示
        // A best score of 0 is shown as dashes.
        HighScoreText.text = (score == 0) ? "----" : score.ToString();//スコアを表示
    }

    /// <summary>
    /// Sets the tier name, the description text and the completion icons for the current page. Page
    /// 0 is Easy, pages 1 to 2 are Normal and all others are Hard.
    /// </summary>
    private void UpdateLeftTitle()
    {
        UpdateCompleteIcon();
        string str = string.Empty;
        switch (NowPageNum)
        {
            case 0:
                str = "Easy";
                SuitDescriptionText.text = TextManager.GetText(savedataManager.GetLanguageSetting(), TextManager.Scene.LevelSelect, "suits_1");
                break;
            case 1:
            case 2:
                str = "Normal";
                SuitDescriptionText.text = TextManager.GetText(savedataManager.GetLanguageSetting(), TextManager.Scene.LevelSelect, "suits_2");
                break;
            default:
                str = "Hard";
                SuitDescriptionText.text = TextManager.GetText(savedataManager.GetLanguageSetting(), TextManager.Scene.LevelSelect, "suits_4");
                break;
        }
        LeftTitleText.text = str;
        // The font follows the language setting so that the localized description renders.
        SuitDescriptionText.font = LanguageManager.GetFont();
    }

    /// <summary>固定スターの状態を切り替える</summary>
    /// <param name="trophy">トロフィー状態かどうか</param>
    /// <param name="star_num">星の表示数</param>
    private void UpdateCompleteIcon(bool trophy, int star_num = 0)
    {
        // The trophy replaces all stars. Otherwise the first star_num stars are shown; 0 hides
        // them all.
        if (trophy)
        {
            LeftStar_1.SetActive(false);
            LeftStar_2.SetActive(false);
            LeftStar_3.SetActive(false);
            LeftStar_4.SetActive(false);
            LeftStar_5.SetActive(false);
            LeftStar_6.SetActive(false);
            LeftTrophy.SetActive(true);
        }
        else
        {
            LeftStar_1.SetActive((star_num >= 1));
            LeftStar_2.SetActive((star_num >= 2));
            LeftStar_3.SetActive((star_num >= 3));
            LeftStar_4.SetActive((star_num >= 4));
            LeftStar_5.SetActive((star_num >= 5));
            LeftStar_6.SetActive((star_num >= 6));
            LeftTrophy.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the completion rule that matches the current page's tier.
    /// </summary>
    private void UpdateCompleteIcon()
    {
        switch (NowPageNum)
        {
            case 0:
                UpdateEasyCompleteIcon();
                break;
            case 1:
            case 2:
                UpdateNormalCompleteIcon();
                break;
            default:
                UpdateHardCompleteIcon();
                break;
        }
    }

    //ステージの完了を反映させる
    private void UpdateEasyCompleteIcon()
    {
        // Easy (stages 1 to 10) gives the trophy only when all ten are cleared; otherwise no stars
        // are shown.
        for (int i = 0; i < MaxPageNum; i++)
        {
            if (!savedataManager.GetClearFlag(i + 1))
            {
                //クリアしてなければ抜ける
                UpdateCompleteIcon(false);
                return;
            }
        }
        //簡単なステージを全てクリアしていたら
        UpdateCompleteIcon(true);
    }

    /// <summary>
    /// Normal earns one star for each fully cleared page of stages 11 to 30, and the trophy when
    /// both pages are complete.
    /// </summary>
    private void UpdateNormalCompleteIcon()
    {
        int completeNum = 0;
        for (int j = 0; j < 2; j++)
        {
            bool isPageCleared = true;

            // For j = 0 this checks indexes 10 to 19, which are stages 11 to 20. The loop stops at
            // the first uncleared stage.
            for (int i = MaxPageNum + (MaxPageNum * j); i < MaxPageNum + (MaxPageNum * (j + 1)); i++)
            {
                bool isCleared = savedataManager.GetClearFlag(i + 1);

                if (!isCleared)
                {
                    isPageCleared = false;
                    break;
                }
            }
            if (isPageCleared) { completeNum++; }
        }
        UpdateCompleteIcon(completeNum == 2, completeNum);
    }

    /// <summary>
    /// Hard earns one star for each fully cleared page of stages 31 to 100, and the trophy when all
    /// seven pages are complete.
    /// </summary>
    private void UpdateHardCompleteIcon()
    {
        int completeNum = 0;
        for (int j = 0; j < 7; j++)
        {
            bool isPageCleared = true;

            // For j = 0 this checks stages 31 to 40, and for j = 6 stages 91 to 100.
            for (int i = 30 + (MaxPageNum * j); i < 30 + (MaxPageNum * (j + 1)); i++)
            {
                bool isCleared = savedataManager.GetClearFlag(i + 1);

                if (!isCleared)
                {
                    isPageCleared = false;
                    break;
                }
            }
            if (isPageCleared) { completeNum++; }
        }
        UpdateCompleteIcon(completeNum == 7, completeNum);
    }


    /// <summary>
    /// Labels the L and R footer buttons as previous and next, using the system language rather
    /// than the saved language setting.
    /// </summary>
    private void ChangeFooter()
    {
        FooterCanvasController footerCanvasController = new FooterCanvasController();
        footerCanvasController.ChangeBtnTextFree(new Dictionary<string, string>
         {
            { "L", TextManager.GetText(LanguageManager.GetSystemLanguage(),TextManager.Scene.Footer,"howto_prev") },
            { "R", TextManager.GetText(LanguageManager.GetSystemLanguage(),TextManager.Scene.Footer,"howto_next") }
         });
    }

    /// <summary>
    /// Counts the cleared stages among stage numbers 1 to 100.
    /// </summary>
    private int GetClearStageNum()
    {
        int clearStageNum = 0;

        for (int i = 0; i < 100; i++)
        {
            if (savedataManager.GetClearFlag(i + 1))
            {
                clearStageNum++;
            }
        }

        return clearStageNum;
    }
}
