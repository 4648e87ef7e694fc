/*
 * Moves a grid cursor over card columns 0 to 9 from player input, and animates the cursor sprite
 * and the cards it carries. Each frame Update first refreshes the footer button tints. When no
 * card action, queued cursor action or pause menu is active, it handles the action buttons
 * (UpdateCardSelect), counts how long each direction is held (UpdateKeyCount), and turns those
 * counts into column and row changes (UpDateMatrix). UpdatePosition then draws any change by
 * comparing column and row with prevColumn and prevRow. Card state is read from cardManager, and
 * every select, cancel, deal, undo and hint action is delegated to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Cursor : MonoBehaviour
{
    /// <summary>
    /// Offset in the key-repeat test in UpDateMatrix. With interval 14, a held direction moves when
    /// its counter is 0 and again at 21, 35, 49 and so on: the counter must be at least one
    /// interval and (counter - 7) must be a multiple of it.
    /// </summary>
    private const int firstIntervalAdditionalTime = 7;
    /// <summary>
    /// x座標
    /// </summary>
    [SerializeField]
    private int column;
    /// <summary>
    /// Column last drawn by UpdatePosition. When it differs from column, UpdatePosition redraws,
    /// plays the horizontal sound and checks for an edge wrap.
    /// </summary>
    private int prevColumn;
    /// <summary>
    /// Set by ChangePosition to force one redraw even when the cell has not changed; UpdatePosition
    /// clears it.
    /// </summary>
    private bool updateFlag = false;
    /// <summary>
    /// カーソルの遅さ。数が小さいほど速い
    /// </summary>
    [SerializeField]
    private int cursorInterval = 14;
    /// <summary>
    /// Frames between repeats, indexed by the saved cursor speed in GetCursorInterval. The table
    /// has six entries, so the saved speed must be 0 to 5; smaller values repeat faster.
    /// </summary>
    private int[] cursorIntervalTable = { 18, 16, 14, 12, 10, 8 };
    /// <summary>
    /// y座標
    /// </summary>
    [SerializeField]
    private int row = 5;
    /// <summary>
    /// Row last drawn by UpdatePosition. It starts equal to row, so the starting cell is not
    /// redrawn on the first frame.
    /// </summary>
    private int prevRow = 5;
    /// <summary>
    /// Frames a direction has been held. -1 means not held, or repeat stopped at an edge; 0 is the
    /// press frame. Pressing a direction sets its opposite counter to -1.
    /// </summary>
    private short leftCount = -1;
    private short rightCount = -1;
    private short upCount = -1;
    private short downCount = -1;
    /// <summary>
    /// Update runs one of these actions per frame, and only while no card action runs and
    /// cursorActionWaitCount is 0, so a queued action waits for the deal animation to finish.
    /// </summary>
    private Queue<Action> cursorActionQueue = new Queue<Action>();
    /// <summary>
    /// True while a wrap animation between columns 9 and 0 runs. The warp's completion callback
    /// clears it, and so does any later non-wrap redraw.
    /// </summary>
    private bool isWarping = false;
    /// <summary>
    /// Marks a move made by directional input. UpdatePosition uses it to play a move sound once,
    /// and UpDateMatrix uses it to snap to the last row while a selection exists.
    /// </summary>
    private bool isMoveFromInput = false;
    public CardManager cardManager;
    public InputManager inputManager;
    private SoundManager soundManager;
    private float testframe = 0;
    /// <summary>
    /// True only after cardManager.ShowHint reported success. It gates CancelHintIfNeed and greys
    /// out the deal, undo and hint buttons.
    /// </summary>
    private bool IsHintShowing = false;
    /// <summary>
    /// Set by CancelSelectedCards so the next redraw uses the plain card height instead of the
    /// raised selection offset. That redraw clears it, and so does each A or R press.
    /// </summary>
    private bool cancelFlag = false;
    /// <summary>
    /// Blocks every action button while an A press is deferred until the current cursor tween
    /// completes.
    /// </summary>
    private bool PriorSelectFlag = false;
    /// <summary>
    /// Nonzero while a queued pointer animation runs. Update returns right after refreshing the
    /// button tints, so no input is read.
    /// </summary>
    private int cursorActionWaitCount = 0;
    /// <summary>
    /// When true, every horizontal move lands on the last row of the new column, overriding the row
    /// clamp.
    /// </summary>
    public bool moveMaxRow = true;

    void SetColumn(int _column)
    {
        this.column = _column;
    }
    void SetRow(int _row)
    {
        this.row = _row;
    }
    public int GetColumn()
    {
        return this.column;
    }
    public int GetRow()
    {
        return this.row;
    }

    /// <summary>
    /// カーソル画像取り出し
    /// 
    /// </summary>
    private CursorAnimation cursorAnim;

    [SerializeField] private SpriteRenderer GameTab;
    [SerializeField] private SpriteRenderer DisPlayTab;
    [SerializeField] private UnityEngine.UI.Text GameText;
    [SerializeField] private UnityEngine.UI.Text DisplayText;
    [SerializeField] private OptionGameTab GameScript;
    [SerializeField] private TabDialogFrame TabDialog;
    private bool isSelectColumnMove = false;// セレクトジャンプ移動フラグ
    [SerializeField]
    private PauseMenu pauseMenu;
    [SerializeField]
    private UnityStandardAssets.ImageEffects.BlurOptimized Blur;
    [SerializeField]
    private GameDisplay gameDisplay;
    [SerializeField] private UnityEngine.UI.Text UndoText;
    [SerializeField] private UnityEngine.UI.Image DealImage;
    [SerializeField] private UnityEngine.UI.Image UndoImage;
    [SerializeField] private UnityEngine.UI.Text HintText;
    [SerializeField] private UnityEngine.UI.Image HintImage;
    [SerializeField] private GameObject HintParent;
    [SerializeField] private GameObject FooterCanvas;
    private bool isSceneLoading = false;
    void Start()
    {
        inputManager = InputManager.GetInputManager();
        inputManager.SetShowInputLog(false);
        soundManager = SoundManager.GetSoundManager();

        // Places the cursor on its starting cell before any input. x comes from the card's column
        // and y = -(120 + 15 * row + 35), so row 5 gives -230. GetCard must return a card here,
        // because its position is read directly.
        Card card = cardManager.GetCard(column, row);
        Vector3 pos = card.GetPosition();
        pos.x = card.CalcPositionX(column);
        pos.y = 120 + 15 * row + 35;
        pos.y = -pos.y;
        transform.position = pos;

        // cursorAnim is first assigned here; every method that animates the pointer relies on
        // Start having run.
        cursorAnim = GetComponentInChildren<CursorAnimation>();
        PrepaerMiniOption();
    }

    void Update()
    {
        // The button tints are refreshed even on frames where a queued animation blocks input.
        UpdateText();
        if(cursorActionWaitCount != 0)
        {
            return;
        }
        // Once the clear animation has finished, only A or SubA is read. isSceneLoading makes
        // repeated presses load the title scene only once.
        if (cardManager.isFinishClearAnimation)
        {
            if (inputManager.GetKeyDown(InputManager.Key.A)
                || inputManager.GetKeyDown(InputManager.Key.SubA)
                )
            {
                if (!isSceneLoading)
                {
                    isSceneLoading = true;
                    TitleScene.WithLevelSelect = true;
                    soundManager.PlaySeInterrupt(SeName.TitleDecide);
                    SceneLoader.GetSceneLoader().LoadSceneWithFade("Title");
                }
            }
            return;
        }
        

        // ポーズメニュー表示中
        if (pauseMenu.gameObject.activeInHierarchy)
        {
            // While the pause menu is open it receives all input, and the cursor neither moves nor
            // redraws.
            pauseMenu.UpdateIfActive();
            return;
        }
        if (!cardManager.isCardAction)
        {
            if (cursorActionWaitCount != 0)
            {
                return;
            }
            // A queued action uses up its frame: no other input is read that frame.
            if (cursorActionQueue.Count != 0)
            {
                this.cursorActionQueue.Dequeue()();
                return;
            }

            if (inputManager.GetKeyDown(InputManager.Key.Plus)
                || inputManager.GetKeyDown(InputManager.Key.Minus)
                )
            {
                // The pause menu opens only when the cursor sprite is not tweening; otherwise the
                // press falls through to the normal handlers.
                if (!cursorAnim.IsTweening)
                {
                    ShowPauseMenu();
                    return;
                }
            }

            // Order matters: action buttons come first, then the held-key counters, and the
            // counters become moves in the same frame.
            UpdateCardSelect();
            UpdateKeyCount();
            UpDateMatrix();
        }
        else
        {
            // カード動かしているときはカーソル移動させない(おそらくすでにスライドカーソルアニメーションなどしてる)
            downCount = -1;
            upCount = -1;
            leftCount = -1;
            rightCount = -1;
        }

        // Runs even during card actions, so moves forced by ChangePosition are still drawn.
        UpdatePosition();
    }

    /// <summary>
    /// カードが移動してカーソルがカードの範囲から外れると
    /// カーソルの移動先がなくなるので１つ上にカーソルを移動する
    /// </summary>
    public void CorrectCursorAfterRemoveCard()
    {
        // Clamps row to the column's span, from its first face-up row to its last row. Example:
        // row 8 in a column whose last row is 6 becomes 6; row 1 in a column whose face-up cards
        // start at row 3 becomes 3.
        if (row > cardManager.GetMaxRowNum(column))
        {
            SetRow(cardManager.GetMaxRowNum(column));
            return;
        }

        if (row < cardManager.GetMinRowNumWithoutFaceDown(column))
        {
            SetRow(cardManager.GetMinRowNumWithoutFaceDown(column));
            return;
        }
    }


    /// <summary>
    /// カード選択したときの挙動を更新
    /// 
    /// </summary>
    private void UpdateCardSelect()
    {
        if(PriorSelectFlag)
        {
            return;
        }
        // A hint is shown only when nothing is selected; releasing the key removes it.
        if ((inputManager.GetKeyDown(InputManager.Key.L)
            || inputManager.GetKeyDown(InputManager.Key.Hint)))
        {
            if (!cardManager.isSelected)
            {
                ShowHint();
                return;
            }
        }
        
        if((inputManager.GetKeyUp(InputManager.Key.L)
            || inputManager.GetKeyUp(InputManager.Key.Hint)))
        {
            if(CancelHintIfNeed())
            {
                return;
            }
        }
        // カード選択する
        if (inputManager.GetKeyDown(InputManager.Key.A)
            )
        {
            // If a hint is on screen, the A press only removes it and selects nothing.
            if(SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
            if (isWarping)
            {
                // Pressing A while the cursor wraps to an edge column ends the warp animation at
                // once.
                if (GetColumn() == 0 || GetColumn() == 9)
                {
                    cursorAnim.SkipWarp();
                }
            }
            
            cancelFlag = false;
            // 選択カーソルが移動中に選択ボタン押して戻すとデータ不整合起きちゃうので。。解消方法立たないので諦め
            if (cursorAnim.IsTweening && cardManager.isSelected)
            {
                // Deferred path: OnSelectButtonDown runs when the pointer tween completes, using
                // the column and row current at that moment. PriorSelectFlag blocks every action
                // button until then.
                PriorSelectFlag = true;
                cursorAnim.AddNowTweenCompleteCallback(() =>
                {
                    cardManager.OnSelectButtonDown(column, row);
                    PriorSelectFlag = false;
                });
            }
            else
            {
                cardManager.OnSelectButtonDown(column, row);
            }

            // In the immediate path, isSelected is read after OnSelectButtonDown, so the alert
            // plays when a press at row -1 left nothing selected.
            if (row == -1 && !cardManager.isSelected)
            {
                // NG音
                soundManager.PlaySeInterrupt(SeName.GameNgAlert);
            }

            return;
        }

        // 選択中のカードを置く
        if (inputManager.GetKeyDown(InputManager.Key.B)
            )
        {
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
            // 選択中
            if (cardManager.isSelected)
            {
                CancelSelectedCards();
            }
            else
            {
                // With nothing selected, B calls RedoAction instead; its availability is shown by
                // the undo button tint.
                cardManager.RedoAction();
            }

            return;
        }

        // カードを山から配る
        // カーソル移動あり
        if (inputManager.GetKeyDown(InputManager.Key.X)
            )
        {
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
            if (cardManager.isSelected)
            {
                CancelSelectedCards();
            }
            else
            {
                // On a successful deal the palm animation starts now. The queued pointer move runs
                // only once card actions have finished, because Update dequeues nothing while
                // cardManager.isCardAction is true.
                if (cardManager.DealCardFromDeck())
                {
                    Vector3 old_pointer_pos = cursorAnim.transform.localPosition;
                    cursorAnim.MovePalm(old_pointer_pos, 1.0f);
                    cursorActionQueue.Enqueue(() =>
                    {
                        // The increment comes before the tween starts, and each completion
                        // callback decrements it, so Update stays blocked until the pointer
                        // animation ends. GetCard must return a card for the current cell here.
                        this.cursorActionWaitCount++;
                        this.transform.position = cardManager.GetCard(column, row).transform.position;
                        Vector3 pointerPos = cursorAnim.GetPointerPos();
                        if (row == cardManager.GetMaxRowNum(column))
                        {
                            cursorAnim.MovePoint(pointerPos, 1.0f, () =>
                            {
                                this.cursorActionWaitCount--;
                            });
                        }
                        else
                        {
                            cursorAnim.MovePointSide(pointerPos, 1.0f, () =>
                            {
                                this.cursorActionWaitCount--;
                            });
                        }
                    });
                }
            }

            return;
        }

        // お任せ移動（末尾のカード選択）
        // カーソル移動あり
        if ((inputManager.GetKeyDown(InputManager.Key.R)
            || inputManager.GetKeyDown(InputManager.Key.SubA)
            ))
        {
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
            // R or SubA jumps to the column's selectable row and selects there. A negative
            // selectable row with nothing selected means the column offers nothing, so the press
            // is ignored.
            int selectableRowNumber = cardManager.GetSelectableRowNumber(column);

            if(selectableRowNumber < 0
                && !cardManager.isSelected)
            {
                return;
            }

            if(isWarping)
            {
                if(GetColumn() == 0 || GetColumn() == 9)
                {
                    cursorAnim.SkipWarp();
                }
            }
            if(!cardManager.isSelected)
            {
                // With a selection already active the row is kept, and OnSelectButtonDown receives
                // the current cell.
                SetRow(selectableRowNumber);
            }
            cancelFlag = false;
            cardManager.OnSelectButtonDown(column, row);
            // Makes the next UpdatePosition skip the carried-card slide once.
            isSelectColumnMove = true;
        }
    }

    /// <summary>
    /// 上下左右のカウントを更新
    /// 
    /// </summary>
    private void UpdateKeyCount()
    {
        // Rules for each direction: a press sets its counter to 0 and sets the opposite one to -1;
        // each held frame adds 1 unless the counter is -1; a release sets -1. UpDateMatrix also
        // sets -1 at an edge, which stops the repeat until the key is pressed again.
        if (inputManager.GetKeyDown(InputManager.Key.Left)
            )
        {
            leftCount = 0;
            rightCount = -1;
            // 連打した時、カードの値取る値がずれてくることへの対処
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                // Returning here skips the remaining directions for this frame. The pressed
                // counter is already 0, so UpDateMatrix still makes the move.
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
        }
        if (inputManager.GetKey(InputManager.Key.Left)
            )
        {
            if (leftCount != -1)
            {
                leftCount++;
            }
        }
        if (inputManager.GetKeyUp(InputManager.Key.Left)
            )
        {
            leftCount = -1;
        }
        if (inputManager.GetKeyDown(InputManager.Key.Right)
            )
        {
            rightCount = 0;
            leftCount = -1;
            // 連打した時、カードの値取る値がずれてくることへの対処
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
        }
        if (inputManager.GetKey(InputManager.Key.Right)
            )
        {
            if (rightCount != -1)
            {
                rightCount++;
            }
        }
        if (inputManager.GetKeyUp(InputManager.Key.Right)
            )
        {
            rightCount = -1;
        }
        if (inputManager.GetKeyDown(InputManager.Key.Up)
            )
        {
            upCount = 0;
            downCount = -1;
            // 連打した時、カードの値取る値がずれてくることへの対処
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
        }
        if (inputManager.GetKey(InputManager.Key.Up)
            )
        {
            if (upCount != -1)
            {
                upCount++;
            }
        }
        if (inputManager.GetKeyUp(InputManager.Key.Up)
            )
        {
            upCount = -1;
        }
        if (inputManager.GetKeyDown(InputManager.Key.Down)
            )
        {
            downCount = 0;
            upCount = -1;
            // 連打した時、カードの値取る値がずれてくることへの対処
            if (SavedataManager.GetSavedataManager().GetShowHint())
            {
                if (CancelHintIfNeed())
                {
                    return;
                }
            }
        }
        if (inputManager.GetKey(InputManager.Key.Down)
            )
        {
            if (downCount != -1)
            {
                downCount++;
            }
        }
        if (inputManager.GetKeyUp(InputManager.Key.Down)
            )
        {
            downCount = -1;
        }
    }

    /// <summary>
    /// 場所を記憶
    /// 
    /// </summary>
    private void UpDateMatrix()
    {
        // 列移動
        if (leftCount == 0 || (leftCount / GetCursorInterval() > 0 && ((leftCount - firstIntervalAdditionalTime) % GetCursorInterval() == 0))) // cursorInterval になった場合も一回移動させたい
        {
            // With a selection and the movable-column option on, the search walks left from column
            // - 1, wrapping 0 to 9, until isMoveable is true or it returns to prevColumn. Example:
            // from 3, with columns 2 and 1 not movable and 0 movable, it lands on 0. Returning to
            // prevColumn means no other column qualifies, and the press does nothing.
            if (cardManager.isSelected
                && SavedataManager.GetSavedataManager().GetMovableColumn())
            {
                int checkColumn = column - 1;
                if (checkColumn < 0)
                {
                    checkColumn = 9;
                }
                while (!cardManager.isMoveable(checkColumn))
                {
                    checkColumn--;
                    if (checkColumn < 0)
                    {
                        checkColumn = 9;
                    }
                    if (prevColumn == checkColumn)
                    {
                        break;
                    }
                }
                if (checkColumn != prevColumn)
                {
                    SetColumn(checkColumn);
                }
                else
                {
                    // ここに来る場合は、自分しか動かせない。
                    return;
                }
            }
            else
            {
                // Plain move. It may reach -1, which is wrapped to 9 below.
                column--;
            }
            isMoveFromInput = true;

            // Reaching column 0 stops the repeat, so holding left does not wrap. A fresh press
            // from 0 goes to 9.
            if (column == 0)
            {
                // 押下キーを戻す
                leftCount = -1;
            }

            if (column < 0)
            {
                SetColumn(9);
            }

            // カードより次の列に移動したとき、移動先の列があればそのカードに移動するようにする
            if (row > cardManager.GetMaxRowNum(column))
            {
                SetRow(cardManager.GetMaxRowNum(column));
            }
            else
            {
                if (row < cardManager.GetMinRowNumWithoutFaceDown(column))
                {
                    SetRow(cardManager.GetMinRowNumWithoutFaceDown(column));
                }
            }
            // When moveMaxRow is set it overrides the clamp above, and the cursor always lands on
            // the last row of the new column.
            if (moveMaxRow)
            {
                SetRow(cardManager.GetMaxRowNum(column));
            }
        }
        if (rightCount == 0 || (rightCount / GetCursorInterval() > 0 && ((rightCount - firstIntervalAdditionalTime) % GetCursorInterval() == 0))) // cursorInterval になった場合も一回移動させたい
        {
            // Mirror of the left search: it walks right and wraps 9 to 0.
            if (cardManager.isSelected
                && SavedataManager.GetSavedataManager().GetMovableColumn())
            {
                int checkColumn = column + 1;
                if (checkColumn > 9)
                {
                    checkColumn = 0;
                }
                while (!cardManager.isMoveable(checkColumn))
                {
                    checkColumn++;
                    if (checkColumn > 9)
                    {
                        checkColumn = 0;
                    }
                    if (prevColumn == checkColumn)
                    {
                        break;
                    }
                }
                if (checkColumn != prevColumn)
                {
                    SetColumn(checkColumn);
                }
                else
                {
                    // ここに来る場合は、自分しか動かせない。
                    return;
                }
            }
            else
            {
                column++;
            }
            isMoveFromInput = true;

            // Reaching column 9 stops the repeat, so going past 9 to 0 takes a fresh press.
            if (column == 9)
            {
                // 押下キーを戻す
                rightCount = -1;
            }
            else if (column > 9)
            {
                SetColumn(0);
            }

            // カードより次の列に移動したとき、移動先の列があればそのカードに移動するようにする
            if (row > cardManager.GetMaxRowNum(column))
            {
                SetRow(cardManager.GetMaxRowNum(column));
            }
            else
            {
                if (row < cardManager.GetMinRowNumWithoutFaceDown(column))
                {
                    SetRow(cardManager.GetMinRowNumWithoutFaceDown(column));
                }
            }
            if(moveMaxRow)
            {
                SetRow(cardManager.GetMaxRowNum(column));
            }
        }

        // 列内移動
        if (upCount == 0 || (upCount / GetCursorInterval() > 0 && ((upCount - firstIntervalAdditionalTime) % GetCursorInterval() == 0))) // cursorInterval になった場合も一回移動させたい
        {
            // 列に積み重なったカードを動かしてるとき
            if (cardManager.isSelected
                && column == cardManager.GetSelectedColumn())
            {
                // Taken only when the selection is in the cursor's column and the column's max row
                // for selected cards differs from its selectable row. The selection is then
                // cancelled and rebuilt at the current row through ReSelectForSelectColumnMove;
                // otherwise up does nothing here.
                if (cardManager.GetMaxRowNumForSelectColumnCards(column) != cardManager.GetSelectableRowNumber(column))
                {
                    cardManager.CancelCardForSelectColumnCards();
                    isMoveFromInput = true;

                    if (row == cardManager.GetSelectableRowNumber(column))
                    {
                        // 押下キーを戻す
                        upCount = -1;
                    }
                    // カードの上の空間にいる場合
                    else if (row < cardManager.GetSelectableRowNumber(column))
                    {
                        SetRow(cardManager.GetMaxRowNumForSelectColumnCards(column));
                    }

                    isSelectColumnMove = true;
                    cardManager.ReSelectForSelectColumnMove(column, row);
                }
            }
            else
            {
                // Without a selection in this column the row moves up one. Reaching the first
                // face-up row stops the repeat, and going above it wraps to the last row. Example:
                // face-up rows 3 to 7, at row 3 a fresh press gives 2, which wraps to 7.
                SetRow(row - 1);
                isMoveFromInput = true;

                if (row == cardManager.GetMinRowNumWithoutFaceDown(column))
                {
                    // 押下キーを戻す
                    upCount = -1;
                }
                // カードの上の空間にいる場合
                else if (row < cardManager.GetMinRowNumWithoutFaceDown(column))
                {
                    SetRow(cardManager.GetMaxRowNum(column));
                }
            }
        }

        if (downCount == 0 || (downCount / GetCursorInterval() > 0 && ((downCount - firstIntervalAdditionalTime) % GetCursorInterval() == 0)))  // cursorInterval になった場合も一回移動させたい
        {
            // 列に積み重なったカードを動かしてるとき
            if (cardManager.isSelected
                && column == cardManager.GetSelectedColumn())
            {
                if (cardManager.GetMaxRowNumForSelectColumnCards(column) != cardManager.GetSelectableRowNumber(column))
                {
                    cardManager.CancelCardForSelectColumnCards();
                    // In the selected column, down steps two rows. Landing on the max
                    // selected-column row stops the repeat; going past it wraps back to the
                    // selectable row.
                    SetRow(row + 2);
                    isMoveFromInput = true;

                    if (row == cardManager.GetMaxRowNumForSelectColumnCards(column))
                    {
                        // 押下キーを戻す
                        downCount = -1;
                    }
                    // カードの下限より下の空間にいる場合
                    else if (row > cardManager.GetMaxRowNumForSelectColumnCards(column))
                    {
                        SetRow(cardManager.GetSelectableRowNumber(column));
                    }

                    isSelectColumnMove = true;
                    cardManager.ReSelectForSelectColumnMove(column, row);
                }
            }
            else
            {
                // Down one row. The last row stops the repeat, and going past it wraps to the
                // first face-up row.
                SetRow(row + 1);
                isMoveFromInput = true;

                if (row == cardManager.GetMaxRowNum(column))
                {
                    // 押下キーを戻す
                    downCount = -1;
                }
                // カードの下限より下の空間にいる場合
                else if (row > cardManager.GetMaxRowNum(column))
                {
                    SetRow(cardManager.GetMinRowNumWithoutFaceDown(column));
                }
            }
        }

        // カーソル位置が最低限の位置取りにいるとき、選択カードがあった場合
        // 配置可能なカードの場所をカーソルがさすようになる
        if (cardManager.isSelected
            && isMoveFromInput)
        {
            // Applies after every input move while a selection exists, so the cursor always ends
            // on the column's last row, overriding the up and down results above.
            SetRow(cardManager.GetMaxRowNum(column));
        }
    }

    /// <summary>
    /// カーソルの位置更新
    /// 
    /// </summary>
    private void UpdatePosition()
    {
        // Nothing is drawn unless the cell changed or updateFlag forces a redraw.
        if (column == prevColumn && row == prevRow && !updateFlag)
        {
            return;
        }
        updateFlag = false;

        if (this.isMoveFromInput)
        {
            // Column changes take priority: a frame that changes both column and row plays only
            // the horizontal sound.
            if (this.column != prevColumn)
            {
                if (this.cardManager.isSelected)
                {
                    this.soundManager.PlaySeInterrupt(SeName.GemeCursorSelectedHorizontal);
                }
                else
                {
                    this.soundManager.PlaySeInterrupt(SeName.GameCursorHorizontal);
                }
            }
            else if (this.row != prevRow)
            {
                if (this.cardManager.isSelected)
                {
                    this.soundManager.PlaySeInterrupt(SeName.GameCursorSelectedVertical);
                }
                else
                {
                    this.soundManager.PlaySeInterrupt(SeName.GameCursorVertical);
                }
            }
            this.isMoveFromInput = false;
        }
        Vector3 oldPointerPos;

        float y_pos = 0;
        // ConfirmationWithCursorPosition may write a y value into y_pos. A nonzero value replaces
        // the computed y for same-column moves made without a selection.
        cardManager.ConfirmationWithCursorPosition(GetColumn(), GetRow(), ref y_pos);

        // カードを選択してない状態 かつ 列移動していたら
        if (!cardManager.isSelected && column != prevColumn)
        {
            // When the cursor leaves a column with nothing selected, that column's cards are laid
            // out again with animation.
            cardManager.SetColumnCardsPositionWithAnima(prevColumn);
        }

        Card card = null;
        Vector3 position;
        // A Unity object converts to false when it is null or destroyed, so an empty cell uses the
        // column's dummy position.
        if (card = cardManager.GetCard(column, row))
        {
            position = card.GetPosition();
        }
        else
        {
            position = cardManager.GetDummyPosition(column);
        }
        if (cardManager.isSelected
            && !cancelFlag)
        {
            // A selection raises the cursor: 15 units when row is just above the first face-up
            // row, otherwise 56, and the result is negated. Example: a card at y 200 gives -256.
            position.y = -(position.y + ((cardManager.GetMinRowNumWithoutFaceDown(column) - 1 == row) ? 15 : 56));
        }
        else
        {
            // cancelFlag lasts for one redraw only.
            position.y = -position.y;
            cancelFlag = false;
        }

        if (column == prevColumn
            && y_pos != 0
            && !cardManager.isSelected)
        {
            position.y = y_pos;
        }
        CursorAnimation.Move act;
        if (cardManager.isSelected)
        {
            // Hold when at most one dummy is selected, Side when more are. Without a selection,
            // Point on the last row and Side elsewhere. SetCursorAnimation uses the same rule.
            if (cardManager.selectedDummys.Count <= 1) { act = CursorAnimation.Move.Hold; }
            else { act = CursorAnimation.Move.Side; }
        }
        else
        {
            if (row == cardManager.GetMaxRowNum(column)) { act = CursorAnimation.Move.Point; }
            else { act = CursorAnimation.Move.Side; }
        }

        // A wrap from 9 to 0 with nothing selected takes the warp path. isWarping keeps a second
        // warp from starting before the first finishes.
        if (column == 0 && prevColumn == 9 && !cardManager.isSelected && !isWarping)    // 逆ワープ
        {
            oldPointerPos = cursorAnim.GetPointerPos();
            List<Card> dummies = new List<Card>();
            List<Vector3> dummyPrevPos = new List<Vector3>();
            List<Vector3> dummyNextPos = new List<Vector3>();
            float mergeOffset = 0;
            // Every child except the one named CursorSprite is treated as a carried card, so each
            // such child must have a Card.
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                if (child.name.Equals("CursorSprite")) { continue; }
                dummies.Add(child.GetComponent<Card>());
            }
            for (int i = 0; i < dummies.Count; ++i)
            {
                Card dummy = dummies[i];
                // Stops any running tween first, so the recorded start position is the card's
                // current one.
                DOTween.Kill(dummy.transform);

                dummyPrevPos.Add(dummy.transform.position);

                if (i > 0)
                {
                    // mergeOffset keeps each card's vertical gap to the previous card. Example:
                    // cards at y -100 and -115 give the second card mergeOffset 15, so its local
                    // target y is -25, below the first card at -10.
                    mergeOffset -= dummy.transform.position.y - dummyPrevPos[i - 1].y;
                }

                dummyNextPos.Add(new Vector3(-10, -10 - mergeOffset, -1));
            }

            transform.position = new Vector3(position.x, position.y);

            // prevColumn and prevRow are updated before the warp, so later frames do not enter
            // this branch again.
            prevColumn = column;
            prevRow = row;

            isWarping = true;
            // The target y is the dummy position's y when row is -1, otherwise the card's, negated
            // as in the normal path.
            cursorAnim.WarpToLeft(oldPointerPos, -(row == -1 ? cardManager.GetDummyPosition(column).y : cardManager.GetCard(column, row).GetPosition().y), act, () => {
                isWarping = false;
            });

            for (int i = 0; i < dummies.Count; ++i)
            {
                Card dummy = dummies[i];
                dummy.transform.position = dummyPrevPos[i];
                Vector3 my_dest = dummyNextPos[i];
                // Cards slide off on x for half the animation time. The callback then places them
                // at x -63 on the other side and slides them into their stack slots over the
                // second half. column and row are read when the first half ends.
                dummy.transform.DOMoveX(2047.200f - 27, cursorAnim.GetAnimationTime() * 0.5f).SetEase(cursorAnim.GetEase()).OnComplete(() =>
                {
                    Vector3 pos = new Vector3(0, 0, -1);
                    pos.x = -63;
                    pos.y = -(row == -1 ? cardManager.GetDummyPosition(column).y : cardManager.GetCard(column, row).GetPosition().y) + my_dest.y;
                    dummy.transform.position = pos;
                    dummy.transform.DOLocalMove(my_dest, cursorAnim.GetAnimationTime() * 0.5f).SetEase(cursorAnim.GetEase());
                });
            }
        }
        else if (column == 9 && prevColumn == 0 && !cardManager.isSelected && !isWarping) // 逆ワープ
        {
            oldPointerPos = cursorAnim.GetPointerPos();
            List<Card> dummies = new List<Card>();
            List<Vector3> dummyPrevPos = new List<Vector3>();
            List<Vector3> dummyNextPos = new List<Vector3>();
            float mergeOffset = 0;
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                if (child.name.Equals("CursorSprite")) { continue; }
                dummies.Add(child.GetComponent<Card>());
            }
            for (int i = 0; i < dummies.Count; ++i)
            {
                Card dummy = dummies[i];
                DOTween.Kill(dummy.transform);

                dummyPrevPos.Add(dummy.transform.position);

                if (i > 0)
                {
                    mergeOffset -= dummy.transform.position.y - dummyPrevPos[i - 1].y;
                }

                dummyNextPos.Add(new Vector3(-10, -10 - mergeOffset, -1));
            }

            transform.position = new Vector3(position.x, position.y);

            prevColumn = column;
            prevRow = row;

            isWarping = true;
            // Mirror of the 9-to-0 wrap for a move from 0 to 9.
            cursorAnim.WarpToRight(oldPointerPos, -(row == -1 ? cardManager.GetDummyPosition(column).y : cardManager.GetCard(column, row).GetPosition().y), act, () =>
            {
                isWarping = false;
            });

            for (int i = 0; i < dummies.Count; ++i)
            {
                Card dummy = dummies[i];
                dummy.transform.position = dummyPrevPos[i];
                Vector3 my_dest = dummyNextPos[i];
                // Cards leave toward x -100.2 and come back in from x 1983, reversing the other
                // wrap.
                dummy.transform.DOMoveX(-100.200f, cursorAnim.GetAnimationTime() * 0.5f).SetEase(cursorAnim.GetEase()).OnComplete(() =>
                {
                    Vector3 pos = new Vector3(0, 0, -1);
                    pos.x = 1983;
                    pos.y = -(row == -1 ? cardManager.GetDummyPosition(column).y : cardManager.GetCard(column, row).GetPosition().y) + my_dest.y;
                    dummy.transform.position = pos;
                    dummy.transform.DOLocalMove(my_dest, cursorAnim.GetAnimationTime() * 0.5f).SetEase(cursorAnim.GetEase());
                });
            }
        }
        else
        {
            // A non-wrap redraw onto a middle column cuts a running warp short. isWarping is
            // cleared in every case.
            if(isWarping)
            {
                if (GetColumn() != 0 && GetColumn() != 9) {
                    cursorAnim.SkipWarp();
                }
            }
            isWarping = false;

            oldPointerPos = cursorAnim.GetPointerPos();
            List<Card> dummies = new List<Card>();
            List<Vector3> dummyPrevPos = new List<Vector3>();
            List<Vector3> dummyNextPos = new List<Vector3>();
            float mergeOffset = 0;
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                if (child.name.Equals("CursorSprite")) { continue; }
                dummies.Add(child.GetComponent<Card>());
            }
            for (int i = 0; i < dummies.Count; ++i)
            {
                Card dummy = dummies[i];
                DOTween.Kill(dummy.transform);

                dummyPrevPos.Add(dummy.transform.position);

                if (i > 0)
                {
                    mergeOffset -= dummy.transform.position.y - dummyPrevPos[i - 1].y;
                }

                dummyNextPos.Add(new Vector3(-10, -10 - mergeOffset, -1));

                
            }
            transform.position = new Vector3(position.x, position.y);

            // isSelectColumnMove suppresses the carried-card slide for one redraw, then is
            // cleared.
            if (!isSelectColumnMove)
            {
                for (int i = 0; i < dummies.Count; ++i)
                {
                    Card dummy = dummies[i];
                    dummy.transform.position = dummyPrevPos[i];
                    dummy.transform.DOLocalMove(dummyNextPos[i], cursorAnim.GetAnimationTime()).SetEase(cursorAnim.GetEase());
                }
            }
            else
            {
                isSelectColumnMove = false;
            }

            prevColumn = column;
            prevRow = row;

            // The pointer animation starts from the pointer position captured before the cursor
            // moved.
            SetCursorAnimation(oldPointerPos);
        }
    }

    /// <summary>
    /// カーソルが移動する処理
    /// </summary>
    private void UpdatePosForSelectColumnCards()
    {
        // Uses the same key-repeat test as UpDateMatrix for up and down, but it cancels the column
        // selection and reselects through OnSelectButtonDown at the new row. Up clamps to the
        // selectable row; down steps two rows and clamps to the max selected-column row.
        if (upCount == 0 || (upCount / GetCursorInterval() > 0 && ((upCount - firstIntervalAdditionalTime) % GetCursorInterval() == 0))) // cursorInterval になった場合も一回移動させたい
        {
            cardManager.CancelCardForSelectColumnCards();
            isMoveFromInput = true;

            if (row == cardManager.GetSelectableRowNumber(column))
            {
                // 押下キーを戻す
                upCount = -1;
            }
            // カードの上の空間にいる場合
            else if (row < cardManager.GetSelectableRowNumber(column))
            {
                SetRow(cardManager.GetSelectableRowNumber(column));
            }

            cardManager.OnSelectButtonDown(column, row);
        }

        if (downCount == 0 || (downCount / GetCursorInterval() > 0 && ((downCount - firstIntervalAdditionalTime) % GetCursorInterval() == 0)))  // cursorInterval になった場合も一回移動させたい
        {
            cardManager.CancelCardForSelectColumnCards();
            row += 2;

            isMoveFromInput = true;

            if (row == cardManager.GetMaxRowNumForSelectColumnCards(column))
            {
                // 押下キーを戻す
                downCount = -1;
            }
            // カードの下限より下の空間にいる場合
            else if (row > cardManager.GetMaxRowNumForSelectColumnCards(column))
            {
                SetRow(cardManager.GetMaxRowNumForSelectColumnCards(column));
            }

            cardManager.OnSelectButtonDown(column, row);
        }
    }

    /// <summary>
    /// カードを選択していたら選択を取り消す
    /// </summary>
    public void CancelSelectedCards()
    {
        // Does nothing when nothing is selected. Otherwise it clears isSelectColumnMove and sets
        // cancelFlag for the next redraw.
        if (cardManager.isSelected)
        {
            isSelectColumnMove = false;
            cardManager.OnCancelButtonDown();
            cancelFlag = true;
        }
    }

    /// <summary>
    /// カーソルの画像の見た目を設定
    /// </summary>
    public void SetCursorAnimation(Vector3 old_pointer_pos)
    {
        // Picks the pointer pose from the selection size or the row position, animating from
        // old_pointer_pos with duration argument 1.0f.
        if (cardManager.isSelected)
        {
            if (cardManager.selectedDummys.Count <= 1)
            {
                cursorAnim.MoveHold(old_pointer_pos, 1.0f);
            }
            else
            {
                cursorAnim.MovePointSide(old_pointer_pos, 1.0f);
            }
        }
        else
        {
            if (row == cardManager.GetMaxRowNum(column))
            {
                cursorAnim.MovePoint(old_pointer_pos, 1.0f);
            }
            else
            {
                cursorAnim.MovePointSide(old_pointer_pos, 1.0f);
            }
        }
    }

    /// <summary>
    /// Uses the same pose choice as SetCursorAnimation. When the cancelled selection was in the
    /// cursor's column, the duration is 0.00001 so the pointer snaps instead of animating.
    /// </summary>
    public void SetCursorAnimationForCancel(Vector3 old_pointer_pos, int selected_column)
    {
        float duration = 1.0f;
        if(selected_column == column)
        {
            duration = 0.00001f;
        }
        if (cardManager.isSelected)
        {
            if (cardManager.selectedDummys.Count <= 1)
            {
                cursorAnim.MoveHold(old_pointer_pos, duration);
            }
            else
            {
                cursorAnim.MovePointSide(old_pointer_pos, duration);
            }
        }
        else
        {
            if (row == cardManager.GetMaxRowNum(column))
            {
                cursorAnim.MovePoint(old_pointer_pos, duration);
            }
            else
            {
                cursorAnim.MovePointSide(old_pointer_pos, duration);
            }
        }
    }

    private int GetCursorInterval()
    {
        // Reads the saved speed on every call, so a speed change takes effect on the next frame;
        // an index outside 0 to 5 falls outside the table.
        int index = SavedataManager.GetSavedataManager().GetCursorSpeed();
        return cursorIntervalTable[index];
    }

    public void ChangePosition(int column, int row)
    {
        SetColumn(column);
        SetRow(row);
        // The next UpdatePosition redraws even if the cell is unchanged; a sound plays only if
        // isMoveFromInput was already set.
        updateFlag = true;  // 強制移動
    }

    public void ChangePositionForCancel(int column, int row)
    {
        SetColumn(column);
        SetRow(row);
        // Setting prevColumn and prevRow to the new cell and clearing updateFlag makes
        // UpdatePosition treat the cell as unchanged, so the cursor moves without sound or
        // animation.
        prevColumn = column;
        prevRow = row;
        updateFlag = false;
    }

    private void PrepaerMiniOption()
    {
        // Registers the game tab page with the tab dialog, then dims DisplayText to alpha 0.35
        // while keeping its color.
        TabDialogFrame.TabDialogInner TabInfo = new TabDialogFrame.TabDialogInner();

        TabInfo.PageScript = GameScript;
        TabInfo.PageObject = GameScript.gameObject;
        TabInfo.TabSprite = GameTab;

        TabDialog.SetTabList(TabInfo);

        Color color = DisplayText.color;
        DisplayText.color = new Color(color.r, color.g, color.b, 0.35f);
    }
    private void ShowPauseMenu()
    {
        // Opening the menu stops the game timer and turns on the blur and the footer canvas;
        // ClosePauseMenu reverses each of these.
        soundManager.PlaySeInterrupt(SeName.TitleDecide);
        FooterCanvas.GetComponent<Canvas>().enabled = true;
        pauseMenu.gameObject.SetActive(true);
        pauseMenu.ResetCursorPos();
  
        gameDisplay.StopTimeCount();
        Blur.enabled = true;
    }
    private void ClosePauseMenu()
    {
        pauseMenu.gameObject.SetActive(false);
        FooterCanvas.GetComponent<Canvas>().enabled = false;
        gameDisplay.StartTimeCount();
        Blur.enabled = false;
    }

    void ShowHint()
    {
        // IsHintShowing is set only when the hint option is on and cardManager.ShowHint reports
        // success.
        if(SavedataManager.GetSavedataManager().GetShowHint())
        {
            if (cardManager.ShowHint(column, row))
            {
                IsHintShowing = true;
            }
        }
    }

    bool CancelHintIfNeed()
    {
        // Returns true only when a displayed hint was removed; callers then treat the key press as
        // used.
        if (SavedataManager.GetSavedataManager().GetShowHint())
        {
            if (IsHintShowing)
            {
                IsHintShowing = false;
                cardManager.CancelHint();
                return true;
            }
        }

        return false;
    }

    private void UpdateText()
    {
        UpdateDealText();
        UpdateUndoText();
        UpdateHintText();
    }

    private void UpdateDealText()
    {
        // Grey 0.5 means unavailable and white means available. Deal is greyed out during a
        // selection, a card action, a hint, or when no deal is possible.
        if(cardManager.isSelected 
            || cardManager.isCardAction 
            || !cardManager.CanDealCard()
            || IsHintShowing)
        {
            DealImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }
        else
        {
            DealImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }

    private void UpdateUndoText()
    {
        // Same tint rule for undo, tied to CanRedoAction.
        if ((!cardManager.CanRedoAction())
            || cardManager.isSelected 
            || cardManager.isCardAction
            || IsHintShowing)
        {
            UndoText.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            UndoImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }
        else
        {
            UndoText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            UndoImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }

    private void UpdateHintText()
    {
        bool showHint = SavedataManager.GetSavedataManager().GetShowHint();
        // With the hint option off, the whole hint UI is hidden and no tint is set.
        HintParent.SetActive(showHint);
        if (showHint)
        {
            if (cardManager.isSelected
            || cardManager.isCardAction
            || IsHintShowing
            || !cardManager.CanShowHint(GetColumn(), GetRow()))
            {
                HintText.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                HintImage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            }
            else
            {
                HintText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                HintImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
    }

    public void FadeOut()
    {
        // Fades only the first SpriteRenderer found on this object or its children, over 0.35
        // seconds.
        GetComponentInChildren<SpriteRenderer>().DOFade(0.0f, 0.35f);
    }

    public void SetFixedPosY(float pos_y)
    {
        // Changes only y, then replays the pointer animation from its position before the move.
        Vector3 pos = transform.position;
        pos.y = pos_y;

        Vector3 oldPointerPos = cursorAnim.GetPointerPos();
        transform.position = pos;

        SetCursorAnimation(oldPointerPos);
    }
}
