/*
 * Drives the game-settings page of the options screen. It has six rows: cursor speed, movable
 * column, hint display, key layout, BGM volume and SE volume. A sprite cursor moves between the
 * rows, and each row's value is read from save data in Start and written back as it changes.
 * UpdateWithInput runs once per frame. Cursor moves and label fades are not started directly but
 * are enqueued in CursorActionQueue, and one of them starts per frame, only while IsCursorAction
 * is false, so they play one after another. A running cursor tween can be cut short by a new
 * Up/Down press, and a Left/Right press made during a tween is applied after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OptionGameTab : BaseTabPage {

    private SavedataManager Savedata;

    private SoundManager soundManager;

    [SerializeField]
    private SpriteRenderer MenuCursor;

    [SerializeField]
    private MySlider CursorSpeedGauge;
    /// <summary>
    /// Cursor speed step, kept between 0 and CursorSpeedNum inclusive, which gives six steps with
    /// the default of 5.
    /// </summary>
    private int CursorSpeedParam;
    private int CursorSpeedNum = 5;

    [SerializeField]
    private Text MovableColumn;
    /// <summary>
    /// Toggle rows are held as 0 or 1 and mapped to booleans only when reading or writing save
    /// data.
    /// </summary>
    private int MovableColumnParam;

    [SerializeField]
    private Text ShowHint;
    private int ShowHintParam;

    [SerializeField]
    private Text KeyBind;
    /// <summary>
    /// Unlike the other rows, the key layout is written to save data only when B, Plus or Minus is
    /// pressed, not when it is toggled.
    /// </summary>
    private int KeyBindParam;

    [SerializeField]
    private MySlider BGMGauge;
    private int BGMParam;
    private int BGMParamNum = 5;

    [SerializeField]
    private MySlider SEGauge;
    private int SEParam;
    private int SEParamNum = 5;

    /// <summary>
    /// Local Y of the cursor for each row, indexed by MenuCursorNum. The array length of 6 sets the
    /// wrap-around in both move methods and matches the six cases in the setting switches and
    /// SetFooterText.
    /// </summary>
    private int[] MenuCursorPositionsY = { 346, 275, 204, 122, 40, -41 };
    private int MenuCursorNum;

    /// <summary>
    /// Length of a cursor move in seconds; label fades use half of it for the fade-out and half for
    /// the fade-in.
    /// </summary>
    private float AnimDuration = 0.1f;
    private Queue<System.Action> CursorActionQueue = new Queue<System.Action>();

    /// <summary>
    /// Frames a held Up/Down key waits before auto-repeat starts. getKeyTime counts down from here
    /// to 0, and -1 turns repeat off.
    /// </summary>
    private const int EnableGetKeyTime = 20;
    private int getKeyTime = -1;


    private FooterCanvasController FooterController;

    /// <summary>
    /// True while a queued animation runs. The action sets it and its OnComplete clears it, and
    /// while it is true the queue and the immediate input paths are blocked.
    /// </summary>
    private bool IsCursorAction = false;

    /// <summary>
    /// PriorNum counts cursor moves that interrupted a running tween and stays above 0 until a move
    /// tween completes. priorWaitTime then counts down from 15 frames, and plain MoveCursor input,
    /// including hold repeat, is ignored until both are 0.
    /// </summary>
    private int PriorNum = 0;
    private int priorWaitTime;

    /// <summary>
    /// Cursor move tween in flight, or null; while it is non-null, the interrupt and delayed-change
    /// paths in UpdateWithInput apply.
    /// </summary>
    private DG.Tweening.Tween now_tween;

    private int language;

    /// <summary>
    /// Each time the page is shown, the cursor snaps to the first row without a tween and the
    /// footer shows that row's description.
    /// </summary>
    private void OnEnable() {
        MenuCursorNum = 0;
        Vector3 pos = MenuCursor.transform.localPosition;
        pos.y = MenuCursorPositionsY[MenuCursorNum];
        MenuCursor.transform.localPosition = pos;
        SetFooterText();
    }

    /// <summary>
    /// Loads each setting from save data and shows it without animation. The key-layout label is
    /// set only for the four listed languages; for any other language it keeps its scene text.
    /// </summary>
    private void Start() {
        this.Savedata = SavedataManager.GetSavedataManager();
        this.soundManager = SoundManager.GetSoundManager();
        this.language = this.Savedata.GetLanguageSetting();

        this.CursorSpeedParam = this.Savedata.GetCursorSpeed();
        Debug.Log("cursor speed = " + this.CursorSpeedParam);
        this.UpdateCursorSpeed();

        this.MovableColumnParam = this.Savedata.GetMovableColumn() ? 1 : 0;
        this.MovableColumn.text = this.MovableColumnParam == 0 ? "OFF" : "ON";

        this.ShowHintParam = this.Savedata.GetShowHint() ? 1 : 0;
        this.ShowHint.text = this.ShowHintParam == 0 ? "OFF" : "ON";

        this.KeyBindParam = this.Savedata.GetKeyBind() ? 1 : 0;
        if (this.language == (int)Language.Japanese) {
            this.KeyBind.text = this.KeyBindParam == 0 ? "カーソル" : "WASD";
        } else if (this.language == (int)Language.English) {
            this.KeyBind.text = this.KeyBindParam == 0 ? "Cursor keys" : "WASD";
        } else if (this.language == (int)Language.Taiwanese) {
            this.KeyBind.text = this.KeyBindParam == 0 ? "游標鍵" : "WASD";
        } else if (this.language == (int)Language.SimplifiedChinese) {
            this.KeyBind.text = this.KeyBindParam == 0 ? "鼠标键" : "WASD";
        }

        this.BGMParam = this.Savedata.GetBGMVolume();
        this.UpdateBGM();

        this.SEParam = this.Savedata.GetSEVolume();
        this.UpdateSE();
    }

    public override void UpdateWithInput(InputManager input_manager) {

        // Counts the hold-repeat delay down and stops at 0 so a held key can repeat; -1 is left
        // untouched.
        if (this.getKeyTime > 0) {
            this.getKeyTime--;
        }
        // Releasing either vertical key, or holding both, turns repeat off until the next press.
        if (input_manager.GetKeyUp(InputManager.Key.Up) ||
            input_manager.GetKeyUp(InputManager.Key.Down) ||
            (input_manager.GetKey(InputManager.Key.Up) && input_manager.GetKey(InputManager.Key.Down))) {
            this.getKeyTime = -1;
        }

        // The post-interrupt wait only runs down once the interrupting move has finished.
        if (this.PriorNum == 0 && this.priorWaitTime > 0) {
            this.priorWaitTime--;
        }

        // The closing keys commit the key layout and save all settings; OptionScene loads the
        // title scene on the same keys.
        if (input_manager.GetKeyDown(InputManager.Key.B) || input_manager.GetKeyDown(InputManager.Key.Plus) || input_manager.GetKeyDown(InputManager.Key.Minus)) {
            this.Savedata.SetKeyBind(this.KeyBindParam == 1);
            this.ConfirmSetting();
        }

        // During a move tween, a new Up/Down press retargets the cursor at once. Otherwise, any
        // Left/Right/A press this frame is captured now and applied once the tween reaches 80% of
        // AnimDuration; for example, at 0.03 s elapsed the wait is 0.08 - 0.03 = 0.05 s. A
        // coroutine starts on every frame the tween runs, but it acts only on keys pressed in that
        // frame.
        if (this.now_tween != null) {
            if (this.MoveCursorWithKeyInPrior(input_manager)) {
                return;
            }
            float wait_time = this.AnimDuration * 0.8f - this.now_tween.fullPosition;
            if (wait_time < 0) {
                wait_time = 0;
            }
            this.StartCoroutine(this.DelayChangeSetting(input_manager, wait_time));
        }

        // IsCursorAction is also true while a tween runs, so during a tween the immediate paths
        // below are skipped.
        if (this.IsCursorAction) {
            return;
        }

        // Only one queued action starts per frame, and that frame takes no new input.
        if (this.CursorActionQueue.Count > 0) {
            this.CursorActionQueue.Dequeue().Invoke();
            return;
        }

        // Plain moves are held off after an interrupt until PriorNum and priorWaitTime are both 0.
        if (this.PriorNum == 0 && this.priorWaitTime == 0 && this.MoveCursor(input_manager)) {
            return;
        }

        // Reached only when no animation is running and the cursor did not move this frame.
        this.ChangeSetting(input_manager);
    }

    /// <summary>
    /// Moves the index on a fresh press, or on a held key once getKeyTime reaches 0, then queues
    /// the sound and tween and returns true. Up from row 0 wraps to (0 + 6 - 1) % 6 = 5. Landing on
    /// the first or last row turns repeat off, so a held key stops at the end and only a new press
    /// wraps. Once repeat has started, getKeyTime stays 0, so each further step follows as soon as
    /// the queued tween finishes.
    /// </summary>
    private bool MoveCursor(InputManager input_manager) {

        bool IsStart = false;

        if (input_manager.GetKeyDown(InputManager.Key.Up) ||
            (input_manager.GetKey(InputManager.Key.Up) && this.getKeyTime == 0)) {
            this.MenuCursorNum = (this.MenuCursorNum + this.MenuCursorPositionsY.Length - 1) % this.MenuCursorPositionsY.Length;
            IsStart = true;
            if (input_manager.GetKeyDown(InputManager.Key.Up)) {
                this.getKeyTime = EnableGetKeyTime;
            }
            if (this.MenuCursorNum == 0) {
                this.getKeyTime = -1;
            }
        }
        if (input_manager.GetKeyDown(InputManager.Key.Down) ||
            (input_manager.GetKey(InputManager.Key.Down) && this.getKeyTime == 0)) {
            this.MenuCursorNum = (this.MenuCursorNum + 1) % this.MenuCursorPositionsY.Length;
            IsStart = true;
            if (input_manager.GetKeyDown(InputManager.Key.Down)) {
                this.getKeyTime = EnableGetKeyTime;
            }
            if (this.MenuCursorNum == this.MenuCursorPositionsY.Length - 1) {
                this.getKeyTime = -1;
            }
        }

        if (IsStart) {
            this.CursorActionQueue.Enqueue(() => {
                this.soundManager.PlaySe(SeName.OptionCursor);
                this.IsCursorAction = true;
                this.now_tween = this.MenuCursor.transform.DOLocalMoveY(this.MenuCursorPositionsY[this.MenuCursorNum], this.AnimDuration).OnComplete(() => {
                    this.now_tween = null;
                    this.IsCursorAction = false;
                    this.SetFooterText();
                    this.PriorNum = 0;
                });
            });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same wrap and repeat rules as MoveCursor but reacts only to fresh presses. The
    /// running tween is killed without running its OnComplete, so PriorNum stays raised.
    /// IsCursorAction is cleared here by hand so the queued move starts next frame, tweening from
    /// wherever the cursor stopped.
    /// </summary>
    private bool MoveCursorWithKeyInPrior(InputManager input_manager) {

        bool IsStart = false;

        if (input_manager.GetKeyDown(InputManager.Key.Up)) {
            this.MenuCursorNum = (this.MenuCursorNum + this.MenuCursorPositionsY.Length - 1) % this.MenuCursorPositionsY.Length;
            IsStart = true;
            this.getKeyTime = EnableGetKeyTime;
            if (this.MenuCursorNum == 0) {
                this.getKeyTime = -1;
            }
        }
        if (input_manager.GetKeyDown(InputManager.Key.Down)) {
            this.MenuCursorNum = (this.MenuCursorNum + 1) % this.MenuCursorPositionsY.Length;
            IsStart = true;
            this.getKeyTime = EnableGetKeyTime;
            if (this.MenuCursorNum == this.MenuCursorPositionsY.Length - 1) {
                this.getKeyTime = -1;
            }
        }

        if (IsStart) {
            this.IsCursorAction = false;
            this.now_tween.Kill();
            this.now_tween = null;
            this.PriorNum++;
            this.priorWaitTime = 15;
            this.CursorActionQueue.Enqueue(() => {
                this.soundManager.PlaySe(SeName.OptionCursor);
                this.IsCursorAction = true;
                this.now_tween = this.MenuCursor.transform.DOLocalMoveY(this.MenuCursorPositionsY[this.MenuCursorNum], this.AnimDuration).OnComplete(() => {
                    this.now_tween = null;
                    this.IsCursorAction = false;
                    this.SetFooterText();
                    this.PriorNum = 0;
                });
            });
        }

        return IsStart;
    }

    /// <summary>
    /// Left lowers a value and Right raises it. A/SubA also act on the three toggle rows (1 to 3),
    /// where direction is ignored. Pressing Left and Right in the same frame applies both.
    /// </summary>
    private void ChangeSetting(InputManager input_manager) {

        if (input_manager.GetKeyDown(InputManager.Key.Left)) {
            this.ChangeSetting(true);
        }

        if (input_manager.GetKeyDown(InputManager.Key.Right) ||
            (
             (input_manager.GetKeyDown(InputManager.Key.A) || input_manager.GetKeyDown(InputManager.Key.SubA))
             && (this.MenuCursorNum == 1 || this.MenuCursorNum == 2 || this.MenuCursorNum == 3)
            )) {
            this.ChangeSetting(false);
        }
    }

    /// <summary>
    /// The sound and blink play at the press, but the value changes only after the delay, on
    /// whatever row MenuCursorNum holds by then. If Left and Right are both pressed, Right wins.
    /// </summary>
    private IEnumerator DelayChangeSetting(InputManager input_manager, float delay) {

        int input = 0;
        if (input_manager.GetKeyDown(InputManager.Key.Left)) {
            input = 1;
        }

        // As on the immediate path, A/SubA toggles rows 1 and 2 and the key-layout row 3.
        if (input_manager.GetKeyDown(InputManager.Key.Right) ||
            (
             (input_manager.GetKeyDown(InputManager.Key.A) || input_manager.GetKeyDown(InputManager.Key.SubA))
             && (this.MenuCursorNum == 1 || this.MenuCursorNum == 2 || this.MenuCursorNum == 3)
            )) {
            input = 2;
        }

        if (input != 0) {
            this.soundManager.PlaySe(SeName.OptionChange);
            this.BlinkCursor();
        }

        yield return new WaitForSeconds(delay);

        if (input == 1) {
            this.DelayChangeSetting(true);
        } else if (input == 2) {
            this.DelayChangeSetting(false);
        }
    }

    /// <summary>
    /// Applies the change to the row under the cursor, then plays the change sound and blinks the
    /// cursor.
    /// </summary>
    private void ChangeSetting(bool isLeft) {

        switch (this.MenuCursorNum) {
        case 0:
            this.ChangeCursorSpeed(isLeft);
            break;
        case 1:
            this.ChangeMovableColumn();
            break;
        case 2:
            this.ChangeShowHint();
            break;
        case 3:
            this.ChangeKeyBind();
            break;
        case 4:
            this.ChangeBGM(isLeft);
            break;
        case 5:
            this.ChangeSE(isLeft);
            break;
        }

        this.soundManager.PlaySe(SeName.OptionChange);
        this.BlinkCursor();
    }

    /// <summary>
    /// Same dispatch without the sound or blink, which the coroutine has already played.
    /// </summary>
    private void DelayChangeSetting(bool isLeft) {

        switch (this.MenuCursorNum) {
        case 0:
            this.ChangeCursorSpeed(isLeft);
            break;
        case 1:
            this.ChangeMovableColumn();
            break;
        case 2:
            this.ChangeShowHint();
            break;
        case 3:
            this.ChangeKeyBind();
            break;
        case 4:
            this.ChangeBGM(isLeft);
            break;
        case 5:
            this.ChangeSE(isLeft);
            break;
        }
    }

    /// <summary>
    /// Clamps to 0..CursorSpeedNum: at 5, a raise gives 6, which is set back to 5. The value is
    /// saved on every change, even when clamped.
    /// </summary>
    private void ChangeCursorSpeed(bool isLeft) {

        if (isLeft) {
            this.CursorSpeedParam--;
            if (this.CursorSpeedParam < 0) {
                this.CursorSpeedParam = 0;
            }
        } else {
            this.CursorSpeedParam++;
            if (this.CursorSpeedParam >= this.CursorSpeedNum) {
                this.CursorSpeedParam = this.CursorSpeedNum;
            }
        }

        this.UpdateCursorSpeed();
        this.Savedata.SetCursorSpeed(this.CursorSpeedParam);
    }

    private void UpdateCursorSpeed() {
        this.CursorSpeedGauge.SetValue(this.CursorSpeedParam);
    }

    /// <summary>
    /// Flips 0/1 and saves at once; the label changes through a queued fade.
    /// </summary>
    private void ChangeMovableColumn() {
        this.MovableColumnParam = this.MovableColumnParam == 0 ? 1 : 0;

        this.UpdateMovableColumn();
        this.Savedata.SetMovableColumn(this.MovableColumnParam == 1);
    }

    /// <summary>
    /// Fades the label out over 0.05 s, swaps the text, then fades it back in. The text reads the
    /// field at swap time, so it shows the latest value even if the row was toggled again in the
    /// meantime.
    /// </summary>
    private void UpdateMovableColumn() {

        this.CursorActionQueue.Enqueue(() => {
            this.IsCursorAction = true;
            this.MovableColumn.DOFade(0, AnimDuration / 2).OnComplete(() => {
                this.MovableColumn.text = this.MovableColumnParam == 0 ? "OFF" : "ON";
                this.MovableColumn.DOFade(1, AnimDuration / 2).OnComplete(() => {
                    this.IsCursorAction = false;
                });
            });
        });
    }

    private void ChangeShowHint() {
        this.ShowHintParam = this.ShowHintParam == 0 ? 1 : 0;

        this.UpdateShowHint();
        this.Savedata.SetShowHint(this.ShowHintParam == 1);
    }

    private void UpdateShowHint() {
        this.CursorActionQueue.Enqueue(() => {
            this.IsCursorAction = true;
            this.ShowHint.DOFade(0, AnimDuration / 2).OnComplete(() => {
                this.ShowHint.text = this.ShowHintParam == 0 ? "OFF" : "ON";
                this.ShowHint.DOFade(1, AnimDuration / 2).OnComplete(() => {
                    this.IsCursorAction = false;
                });
            });
        });
    }

    /// <summary>
    /// Only flips the value; saving waits for the closing keys in UpdateWithInput.
    /// </summary>
    private void ChangeKeyBind() {
        this.KeyBindParam = this.KeyBindParam == 0 ? 1 : 0;
        this.UpdateKeyBind();
    }

    /// <summary>
    /// Same fade sequence as UpdateMovableColumn; for a language other than the four listed, the
    /// text is left unchanged.
    /// </summary>
    private void UpdateKeyBind() {
        this.CursorActionQueue.Enqueue(() => {
            this.IsCursorAction = true;
            this.KeyBind.DOFade(0, AnimDuration / 2).OnComplete(() => {
                if (this.language == (int)Language.Japanese) {
                    this.KeyBind.text = this.KeyBindParam == 0 ? "カーソル" : "WASD";
                } else if (this.language == (int)Language.English) {
                    this.KeyBind.text = this.KeyBindParam == 0 ? "Cursor keys" : "WASD";
                } else if (this.language == (int)Language.Taiwanese) {
                    this.KeyBind.text = this.KeyBindParam == 0 ? "游標鍵" : "WASD";
                } else if (this.language == (int)Language.SimplifiedChinese) {
                    this.KeyBind.text = this.KeyBindParam == 0 ? "鼠标键" : "WASD";
                }

                this.KeyBind.DOFade(1, AnimDuration / 2).OnComplete(() => {
                    this.IsCursorAction = false;
                });
            });
        });
    }

    /// <summary>
    /// Clamped to 0..BGMParamNum like cursor speed, then applied to SoundManager at once and saved.
    /// </summary>
    private void ChangeBGM(bool isLeft) {

        if (isLeft) {
            this.BGMParam--;
            if (this.BGMParam < 0) {
                this.BGMParam = 0;
            }
        } else {
            this.BGMParam++;
            if (this.BGMParam >= this.BGMParamNum) {
                this.BGMParam = this.BGMParamNum;
            }
        }

        this.UpdateBGM();
        this.soundManager.SetBgmVolume(this.BGMParam);
        this.Savedata.SetBGMVolume(this.BGMParam);
    }

    private void UpdateBGM() {
        this.BGMGauge.SetValue(this.BGMParam);
    }

    /// <summary>
    /// Same clamping and apply-then-save steps as ChangeBGM, for sound-effect volume.
    /// </summary>
    private void ChangeSE(bool isLeft) {

        if (isLeft) {
            this.SEParam--;
            if (this.SEParam < 0) {
                this.SEParam = 0;
            }
        } else {
            this.SEParam++;
            if (this.SEParam >= this.SEParamNum) {
                this.SEParam = this.SEParamNum;
            }
        }

        this.UpdateSE();
        this.soundManager.SetSeVolume(this.SEParam);
        this.Savedata.SetSEVolume(this.SEParam);
    }

    private void UpdateSE() {
        this.SEGauge.SetValue(this.SEParam);
    }

    private void ConfirmSetting() {
        Debug.Log("Confirm Settings!!");
        this.Savedata.ConfirmSave();
    }

    /// <summary>
    /// Creates the footer controller on first use. The row index picks a description key from
    /// option_menu_1 to option_menu_6, and an index outside 0 to 5 sends an empty key.
    /// </summary>
    private void SetFooterText() {
        if (this.FooterController == null) {
            this.FooterController = new FooterCanvasController();
        }

        string descript;
        switch (this.MenuCursorNum)
        {
            case 0:
                descript = "option_menu_1";
                break;
            case 1:
                descript = "option_menu_2";
                break;
            case 2:
                descript = "option_menu_3";
                break;
            case 3:
                descript = "option_menu_4";
                break;
            case 4:
                descript = "option_menu_5";
                break;
            case 5:
                descript = "option_menu_6";
                break;
            default:
                descript = string.Empty;
                break;
        }

        this.FooterController.ChangeDescription(descript);
    }

    /// <summary>
    /// Raises the cursor to full alpha over 0.15 s, then fades it to 0.7058824 over another 0.15 s.
    /// It is not queued, so it can overlap other animations.
    /// </summary>
    private void BlinkCursor() {
        this.MenuCursor.DOFade(1f, 0.15f).OnComplete(() => {
            this.MenuCursor.DOFade(0.7058824f, 0.15f);
        });
    }
}
