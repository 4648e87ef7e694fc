/*
 * Runs the in-game pause menu through UpdateIfActive, which its owner calls each frame. Input goes
 * to whichever layer is on top: the confirmation dialog, the how-to-play view, the mini option
 * panel, or else the menu list itself. Cursor moves are queued as actions and played as DOTween
 * moves. IsCursorAction and now_tween keep input locked while a move or blink runs, but a fresh
 * Up/Down press can cut a running move short, and a confirm press can schedule the selection
 * partway through it. Choosing an entry blinks the cursor and then acts on MenuCursorNum, and the
 * footer text follows that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private Text TitleText;
    [SerializeField]
    private GameObject MenuTextParent;
    [SerializeField]
    private Image MenuCursor;
    [SerializeField]
    private UnityStandardAssets.ImageEffects.BlurOptimized Blur;
    [SerializeField]
    private GameObject MiniOption;
    [SerializeField]
    private TabDialogFrame TabDialog;
    [SerializeField]
    private ConfirmationDialog ConfirmationDialog;
    [SerializeField]
    private HowToPlayScene howToPlay;
    [SerializeField]
    private GameObject howToObject;
    [SerializeField]
    private GameDisplay gameDisplay;

    private FooterCanvasController FooterController;
    
    /// <summary>
    /// Length in seconds of each cursor move; DelayRunMenu also times its wait against this value.
    /// </summary>
    private float AnimDuration = 0.15f;

    /// <summary>
    /// Pending cursor animations; UpdateIfActive runs one per frame and only while no move or blink
    /// is running, so a move starts on the frame after the key press that queued it.
    /// </summary>
    private Queue<Action> CursorActionQueue = new Queue<Action>();
    /// <summary>
    /// Index of the selected entry, 0 to MenuNum - 1; the cursor moves to the child named "menu_"
    /// plus this index, so the entries must be named that way.
    /// </summary>
    private int MenuCursorNum = 0;
    private InputManager inputManager;
    private bool IsCursorAction = false; // カーソル移動中はtrue.

    /// <summary>
    /// Auto-repeat countdown in frames for a held Up or Down key. -1 means off, and a fresh press
    /// sets it to EnableGetKeyTime. UpdateIfActive counts it down, and once it reaches 0, a key
    /// that is still held moves the cursor again whenever the cursor is free.
    /// </summary>
    private int getKeyTime = -1;
    private int PriorNum = 0; // 連続でカーソルを動かした回数.
    /// <summary>
    /// Frames left before a held key may repeat after presses that cut moves short;
    /// MoveCursorWithPrior sets it to 15, and it only counts down once PriorNum is back to 0.
    /// </summary>
    private int priorWaitTime = 0;
    
    /// <summary>
    /// The cursor move now playing, or null when the cursor is at rest.
    /// </summary>
    private Tween now_tween;
    /// <summary>
    /// Frames a key must be held before auto-repeat starts; because it is counted in frames, the
    /// delay in seconds depends on the frame rate.
    /// </summary>
    private const int EnableGetKeyTime = 20;
    
    private int MenuNum
    {
        // Every child of MenuTextParent counts as an entry; the count must be at least 1, because
        // the cursor index is taken modulo it.
        get { return MenuTextParent.transform.childCount; }
    }

    /// <summary>
    /// Each time the menu is shown, it starts on the main list with the mini option closed and the
    /// footer matching the current index.
    /// </summary>
    private void OnEnable()
    {
        CloseMiniOption();
        SetFooterText();
    }

    private void Start()
    {
        inputManager = InputManager.GetInputManager();
    }

    /// <summary>
    /// Snaps the cursor to entry 0 without animation; it does not refresh the footer text.
    /// </summary>
    public void ResetCursorPos()
    {
        MenuCursorNum = 0;
        var cursor_pos_target = MenuTextParent.transform.Find("menu_" + 0);
        MenuCursor.transform.position = cursor_pos_target.position;
    }

    /// <summary>
    /// Steps run in priority order, and most of them return once they act, so each frame handles a
    /// single input. The order is: tick timers, handle presses during a running move, wait out any
    /// lock, start a queued move, then serve the open overlay, cancel, cursor movement and confirm.
    /// </summary>
    public void UpdateIfActive()
    {
        if (getKeyTime > 0)
        {
            getKeyTime--;
        }

        // Releasing either direction, or holding both at once, turns auto-repeat off until the
        // next fresh press.
        if (inputManager.GetKeyUp(InputManager.Key.Up) ||
            inputManager.GetKeyUp(InputManager.Key.Down) ||
            (inputManager.GetKey(InputManager.Key.Up) && inputManager.GetKey(InputManager.Key.Down)))
        {
            getKeyTime = -1;
        }

        if (PriorNum == 0 && priorWaitTime > 0)
        {
            priorWaitTime--;
        }

        // During a move, a new Up/Down press retargets the cursor at once, and a confirm press
        // schedules the selection instead of waiting for the move to end.
        if (now_tween != null)
        {
            if (MoveCursorWithPrior())
            {
                return;
            }
            else if (inputManager.GetKeyDown(InputManager.Key.A) ||
                     inputManager.GetKeyDown(InputManager.Key.SubA))
            {
                // Selection is timed to start at 80% of the move. With AnimDuration 0.15 that
                // point is 0.12 s, so at fullPosition 0.05 the wait is 0.07 s; past 0.12 the wait
                // is clamped to 0.
                var wait_time = AnimDuration * 0.8f - now_tween.fullPosition;
                if (wait_time < 0)
                {
                    wait_time = 0;
                }
                StartCoroutine(DelayRunMenu(wait_time));
                return;
            }
        }

        // Set during moves, blinks and a delayed selection, so every later step, overlays and
        // cancel included, is skipped until the animation ends.
        if (IsCursorAction)
        {
            return;
        }

        if (CursorActionQueue.Count > 0)
        {
            // Starts the queued move and returns, so the move begins one frame after its key
            // press.
            CursorActionQueue.Dequeue().Invoke();
            return;
        }

        // Overlays take the frame in this order: confirmation dialog, how-to-play, mini option. B,
        // Plus or Minus closes the how-to-play view and the mini option with the cancel sound.
        if (ConfirmationDialog.gameObject.activeInHierarchy)
        {
            ConfirmationDialog.UpdateIfActive();
            return;
        }

        if (howToObject.activeInHierarchy)
        {
            if (inputManager.GetKeyDown(InputManager.Key.B) || inputManager.GetKeyDown(InputManager.Key.Plus)
                || inputManager.GetKeyDown(InputManager.Key.Minus))
            {
                SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);
                CloseHowToGame();

            }
            return;
        }

        if (MiniOption.gameObject.activeInHierarchy)
        {
            if (inputManager.GetKeyDown(InputManager.Key.B) || inputManager.GetKeyDown(InputManager.Key.Plus)
                || inputManager.GetKeyDown(InputManager.Key.Minus))
            {
                SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);
                CloseMiniOption();
                
            }

            // The tab dialog inside the mini option reads input on every frame the option panel is
            // open.
            TabDialog.UpdateWithInput(inputManager);
            return;
        }

        // On the main list, B, Plus or Minus resumes the game just as entry 0 does, but without
        // the blink.
        if (inputManager.GetKeyDown(InputManager.Key.B) || inputManager.GetKeyDown(InputManager.Key.Plus)
            || inputManager.GetKeyDown(InputManager.Key.Minus))
        {
            SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);
            CloseWindow();
            return;
        }

        // Normal movement is allowed only when no chain of interrupted moves is pending and its
        // wait has run out; otherwise input falls through to RunMenu.
        if (PriorNum == 0 && priorWaitTime == 0 && MoveCursor())
        {
            return;
        }
                
        if (RunMenu()) return;
    }
    
    /// <summary>
    /// Moves the index by one, wrapping at both ends, queues the animation, and returns true if
    /// either key moved it. With 5 entries, Up from 0 gives (0 + 5 - 1) % 5 = 4 and Down from 4
    /// gives 5 % 5 = 0. Adding MenuNum keeps the left side non-negative, since C# % keeps the sign
    /// of a negative operand.
    /// </summary>
    private bool MoveCursor()
    {
        bool result = false;
        if (inputManager.GetKeyDown(InputManager.Key.Up)
                || (inputManager.GetKey(InputManager.Key.Up) && getKeyTime == 0))
        {
            MenuCursorNum = (MenuCursorNum + MenuNum - 1) % MenuNum;
            result = true;
            if (inputManager.GetKeyDown(InputManager.Key.Up))
            {
                getKeyTime = EnableGetKeyTime;
            }

            // Auto-repeat stops on reaching entry 0, so a held Up halts at the top and only a new
            // press wraps to the bottom.
            if (MenuCursorNum == 0)
            {
                getKeyTime = -1;
            }
        }

        if (inputManager.GetKeyDown(InputManager.Key.Down)
            || (inputManager.GetKey(InputManager.Key.Down) && getKeyTime == 0))
        {
            MenuCursorNum = (MenuCursorNum + 1) % MenuNum;
            result = true;
            if (inputManager.GetKeyDown(InputManager.Key.Down))
            {
                getKeyTime = EnableGetKeyTime;
            }

            // The same rule for Down: a held key stops on the last entry.
            if (MenuCursorNum == MenuNum - 1)
            {
                getKeyTime = -1;
            }
        }

        if (result)
        {
            // The action reads MenuCursorNum when it runs, not when it is queued, so the cursor
            // goes to whatever the index is at that moment.
            CursorActionQueue.Enqueue(() =>
            {
                SoundManager.GetSoundManager().PlaySe(SeName.OptionCursor);
                IsCursorAction = true;
                var cursor_pos_target = MenuTextParent.transform.Find("menu_" + MenuCursorNum);
                // Only the Y position is animated, so the cursor keeps its current X.
                now_tween = MenuCursor.transform.DOMoveY(cursor_pos_target.position.y, AnimDuration)
                    .OnComplete(() =>
                    {
                        now_tween = null;
                        IsCursorAction = false;
                        // The footer is refreshed and PriorNum cleared only when a move completes,
                        // not when it is killed.
                        SetFooterText();
                        PriorNum = 0;
                    });
            });
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Handles a fresh Up/Down press while a move is playing. It changes the index like MoveCursor
    /// and restarts the auto-repeat delay. It then kills the running move where it stands and
    /// queues a new one that starts from that position.
    /// </summary>
    bool MoveCursorWithPrior()
    {
        bool result = false;
        if (inputManager.GetKeyDown(InputManager.Key.Up))
        {
            MenuCursorNum = (MenuCursorNum + MenuNum - 1) % MenuNum;
            result = true;
            getKeyTime = EnableGetKeyTime;
            if (MenuCursorNum == 0)
            {
                getKeyTime = -1;
            }
        }

        if (inputManager.GetKeyDown(InputManager.Key.Down))
        {
            MenuCursorNum = (MenuCursorNum + 1) % MenuNum;
            result = true;
            getKeyTime = EnableGetKeyTime;
            if (MenuCursorNum == MenuNum - 1)
            {
                getKeyTime = -1;
            }
        }

        if (result)
        {
            IsCursorAction = false;
            // Kill(false) stops the move without completing it, so its OnComplete does not run;
            // that is why IsCursorAction and now_tween are cleared by hand around this call.
            now_tween.Kill(false);
            now_tween = null;
            // Counts presses that cut a move short. While PriorNum is above 0, MoveCursor is
            // blocked until a move finishes, and priorWaitTime then delays auto-repeat by 15 more
            // frames.
            PriorNum++;
            priorWaitTime = 15;
            CursorActionQueue.Enqueue(() =>
            {
                SoundManager.GetSoundManager().PlaySe(SeName.OptionCursor);
                IsCursorAction = true;
                var cursor_pos_target = MenuTextParent.transform.Find("menu_" + MenuCursorNum);
                now_tween = MenuCursor.transform.DOMoveY(cursor_pos_target.position.y, AnimDuration)
                    .OnComplete(() =>
                    {
                        now_tween = null;
                        IsCursorAction = false;
                        SetFooterText();
                        PriorNum = 0;
                    });
            });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false unless A or SubA was pressed. Otherwise it locks input, plays the decide sound
    /// at once, and acts on the entry only after the cursor blink has finished.
    /// </summary>
    private bool RunMenu()
    {
        if (!inputManager.GetKeyDown(InputManager.Key.A) && !inputManager.GetKeyDown(InputManager.Key.SubA))
        {
            return false;
        }

        IsCursorAction = true;
        BlinkCursor(() =>
        {
            // Entry order: 0 resumes, 1 opens the mini option, 2 shows how to play, 3 asks to
            // reload the GamePlay scene, 4 asks to load the Title scene; any other index does
            // nothing.
            switch (MenuCursorNum)
            {
                case 0:
                    CloseWindow();
                    break;
                case 3:
                    RePlayThisGame();
                    break;
                case 1:
                    ShowMiniOption();
                    break;
                case 2:
                    ShowHowToGame();
                    break;
                case 4:
                    GotoTitle();
                    break;
                default:
                    break;
            }

            // Input is unlocked after the chosen action runs, whatever that action opened.
            IsCursorAction = false;
        });
        SoundManager.GetSoundManager().PlaySeInterrupt(SeName.TitleDecide);
        return true;
    }

    /// <summary>
    /// Confirms a selection made mid-move. The lock set here keeps UpdateIfActive away from the
    /// queue and overlays while it waits; then the move is finished, and the same
    /// blink-and-dispatch as RunMenu follows.
    /// </summary>
    IEnumerator DelayRunMenu(float delay)
    {
        IsCursorAction = true;
        yield return new WaitForSeconds(delay);
        // The move ends here, so its OnComplete cannot unlock input during the blink.
        if (now_tween != null)
        {
            now_tween.Kill(true);
        }
        // Kill(true) completes the move and runs its OnComplete, which clears IsCursorAction, so
        // the lock is set again before the blink starts.
        IsCursorAction = true;
        BlinkCursor(() =>
        {
            switch (MenuCursorNum)
            {
                case 0:
                    CloseWindow();
                    break;
                case 3:
                    RePlayThisGame();
                    break;
                case 1:
                    ShowMiniOption();
                    break;
                case 2:
                    ShowHowToGame();
                    break;
                case 4:
                    GotoTitle();
                    break;
                default:
                    break;
            }

            IsCursorAction = false;
        });
        SoundManager.GetSoundManager().PlaySeInterrupt(SeName.TitleDecide);
    }

    private void CloseWindow()
    {
        // Resuming hides the menu, turns off the background blur, restarts the game display's time
        // count, and disables the canvas on the object named FooterCanvas.
        gameObject.SetActive(false);
        Blur.enabled = false;
        gameDisplay.StartTimeCount();
        var canvas = GameObject.Find("FooterCanvas").GetComponent<Canvas>();
        canvas.enabled = false;
    }

    private void ShowMiniOption()
    {
        // The option panel replaces the list: every child of this menu is hidden, and the footer
        // shows only a back label with an empty decide label.
        MiniOption.SetActive(true);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        FooterController.ChangeBtnText("", TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Footer, "option_back"));
    }

    private void CloseMiniOption()
    {
        MiniOption.SetActive(false);
        
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        SetFooterText();
    }

    private void CallConfirmationDialogWithAction(Action action, Action negative, bool close_after_action = true)
    {
        // The single ConfirmationDialog is set up again for each use: title and body text, the
        // confirm and cancel callbacks, and whether it closes after the confirm action.
        // IsAlreadyInput is cleared so it accepts input again.
        ConfirmationDialog.SetText(TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Ingame, "confirmation_title"),
            TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Ingame, "confirmation_body"));
        ConfirmationDialog.gameObject.SetActive(true);
        ConfirmationDialog.callback = action;
        ConfirmationDialog.negativeCallback = negative;
        ConfirmationDialog.CloseAfterAction = close_after_action;
        ConfirmationDialog.IsAlreadyInput = false;
        
        SetFooterTextForConfirmationDialog();
    }

    private void RePlayThisGame()
    {
        // The menu's children are hidden while the dialog is up. Cancelling brings them back;
        // confirming reloads the GamePlay scene through SceneLoader's fade.
        HidePauseMenu();
        CallConfirmationDialogWithAction(() =>
        {
            SceneLoader.GetSceneLoader().LoadSceneWithFade("GamePlay");
        }, () =>
        {
            ShowPauseMenu();
        }, false);
    }

    private void GotoTitle()
    {
        // Same flow as RePlayThisGame, but confirming loads the Title scene.
        HidePauseMenu();
        CallConfirmationDialogWithAction(() =>
        {
            SceneLoader.GetSceneLoader().LoadSceneWithFade("Title");
        }, () =>
        {
            ShowPauseMenu();
        }, false);
    }

    private void ShowHowToGame()
    {
        howToObject.SetActive(true);
        // Flags the how-to-play view with IsInGame and hides every child of this menu.
        howToPlay.IsInGame = true;
        
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void CloseHowToGame()
    {
        howToObject.SetActive(false);
        
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        
        SetFooterText();
    }

    private void HidePauseMenu()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    
    private void ShowPauseMenu()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        
        SetFooterText();
    }

    private void SetFooterText()
    {
        // Created on the first call, since OnEnable reaches this method before Start has run.
        if (FooterController == null)
        {
            FooterController = new FooterCanvasController();
        }

        string description;
        // Footer description key for each entry, in the same index order as the dispatch in
        // RunMenu; an index outside 0 to 4 gives an empty key.
        switch (MenuCursorNum)
        {
            case 0:
                description = "pause_resumption";
                break;
            case 3:
                description = "pause_restart";
                break;
            case 1:
                description = "pause_option";
                break;
            case 2:
                description = "start_menu_howto";
                break;
            case 4:
                description = "pause_goto_title";
                break;
            default:
                description = "";
                break;
        }
        FooterController.ChangeDescription(description);
        FooterController.ChangeBtnText(TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Common, "footer_decide"), 
            TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Common, "footer_return"));
    }

    /// <summary>
    /// Clears only the description while the dialog is up; the button labels stay as they were.
    /// </summary>
    private void SetFooterTextForConfirmationDialog()
    {
        if (FooterController == null)
        {
            FooterController = new FooterCanvasController();
        }
        FooterController.ChangeDescription("");
    }

    /// <summary>
    /// Brightens the cursor to full alpha over 0.15 s, then fades it to 180/255 (about 0.71) over
    /// another 0.15 s, and only then runs callback. A selection therefore acts about 0.3 s after
    /// the press.
    /// </summary>
    private void BlinkCursor(Action callback)
    {
        MenuCursor.DOFade(1.0f, 0.15f).OnComplete(() =>
        {
            MenuCursor.DOFade(180.0f / 255.0f, 0.15f).OnComplete(() =>
            {
                callback.Invoke();
            });
        });
    }
}
