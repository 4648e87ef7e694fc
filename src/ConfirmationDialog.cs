/*
 * A two-choice dialog, driven by its owner calling UpdateIfActive each frame instead of by Update.
 * Cursor index 0 runs callback and closes only when CloseAfterAction is set; index 1 runs
 * negativeCallback and always closes. B, Plus or Minus cancel at once. Cursor moves are queued and
 * animated, and after a confirm IsAlreadyInput blocks all further input until something outside
 * resets it. Closing deactivates the object and returns the cursor to its default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConfirmationDialog : MonoBehaviour
{
    [SerializeField]
    private Text TitleText;

    [SerializeField]
    private GameObject MenuTextParent;

    [SerializeField]
    private Image MenuCursor;

    [SerializeField]
    private Text Description;

    private int[] MenuCursorPositionsY = new int[] { -70, -140 };

    private int MenuCursorNum = 1;

    private InputManager inputManager;

    private float AnimDuration = 0.15f;

    private Queue<System.Action> CursorActionQueue = new Queue<System.Action>();

    private bool IsCursorAction = false;

    public bool CloseAfterAction = true;

    public bool IsAlreadyInput = false;

    public System.Action callback;

    public System.Action negativeCallback;

    private bool IsDefaultCursorYes = false;

    public bool IsTutorial = false;

    /// <summary>
    /// Options are counted from MenuTextParent's children, which the lookups expect to be named
    /// menu_0, menu_1 and so on.
    /// </summary>
    private int MenuNum
    {
        get
        {
            return MenuTextParent.transform.childCount;
        }
    }

    /// <summary>
    /// Also makes every later ResetCursorPos return to 0, since the flag is never cleared here.
    /// </summary>
    public void SetDefaultCursorYes()
    {
        IsDefaultCursorYes = true;
        MenuCursorNum = 0;
        Transform menuTransform = MenuTextParent.transform.Find("menu_" + MenuCursorNum);
        MenuCursor.transform.position = menuTransform.position;
    }

    void Awake()
    {
        inputManager = InputManager.GetInputManager();
    }

    private void ResetCursorPos()
    {
        if (IsDefaultCursorYes)
        {
            MenuCursorNum = 0;
        }
        else
        {
            MenuCursorNum = 1;
        }

        Transform menuTransform = MenuTextParent.transform.Find("menu_" + MenuCursorNum);
        MenuCursor.transform.position = menuTransform.position;
    }

    public void UpdateIfActive()
    {
        if(IsAlreadyInput)
        {
            return;
        }

        // Input is ignored while a cursor tween runs, so presses made during the 0.15 s move are
        // dropped.
        if (IsCursorAction)
        {
            return;
        }

        // A queued move runs on the next call, and that call returns, so a confirm cannot fire in
        // the same frame that the move starts.
        if (CursorActionQueue.Count > 0)
        {
            CursorActionQueue.Dequeue()();
            return;
        }

        if (inputManager.GetKeyDown(InputManager.Key.B) ||
            inputManager.GetKeyDown(InputManager.Key.Plus) ||
            inputManager.GetKeyDown(InputManager.Key.Minus))
        {
            CloseWindow();

            if (negativeCallback != null)
            {
                negativeCallback();
            }

            SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);

            return;
        }

        if (MoveCursor()) return;

        RunMenu();
    }

    private bool MoveCursor()
    {
        bool isAction = false;
        if (inputManager.GetKeyDown(InputManager.Key.Up))
        {
            // Adding MenuNum before subtracting keeps the result non-negative: with two options, 0
            // goes to (0+2-1)%2 = 1, wrapping to the bottom.
            MenuCursorNum = (MenuCursorNum + MenuNum - 1) % MenuNum;
            isAction = true;
        }
        if (inputManager.GetKeyDown(InputManager.Key.Down))
        {
            MenuCursorNum = (MenuCursorNum + 1) % MenuNum;
            isAction = true;
        }

        if (isAction)
        {
            // The index changes at once, but the cursor only moves when the queued tween runs; Up
            // and Down in the same frame cancel out but still queue a move.
            CursorActionQueue.Enqueue(() =>
            {
                IsCursorAction = true;
                Transform menuTransform = MenuTextParent.transform.Find("menu_" + MenuCursorNum);

                SoundManager.GetSoundManager().PlaySeInterrupt(SeName.OptionCursor);

                MenuCursor.transform.DOMoveY(menuTransform.position.y, AnimDuration).OnComplete(() =>
                {
                    IsCursorAction = false;
                });
            });
            return true;
        }

        return false;
    }

    private void RunMenu()
    {
        if (!inputManager.GetKeyDown(InputManager.Key.A) && !inputManager.GetKeyDown(InputManager.Key.SubA))
            return;

        // The cursor pulses to full alpha and back to about 0.71 over 0.3 s before the choice
        // acts; IsAlreadyInput, set right after, prevents a second confirm during the pulse.
        MenuCursor.DOFade(1f, 0.15f).OnComplete(() =>
        {
            MenuCursor.DOFade(0.7058824f, 0.15f).OnComplete(() =>
            {
                switch (MenuCursorNum)
                {
                    case 0:
                        if (callback != null)
                        {
                            callback();
                        }
                        if (CloseAfterAction)
                        {
                            CloseWindow();
                        }
                        break;
                    case 1:
                        if (negativeCallback != null)
                        {
                            negativeCallback();
                        }
                        CloseWindow();
                        break;
                }
            });
        });

        IsAlreadyInput = true;

        SoundManager.GetSoundManager().PlaySeInterrupt(SeName.TitleDecide);
    }

    private void CloseWindow()
    {
        // The cursor is reset before deactivating, so the next opening starts on the default
        // choice.
        ResetCursorPos();
        gameObject.SetActive(false);
    }

    public void SetText(string title, string desc)
    {
        TitleText.text = title;
        Description.text = desc;

        // The font follows the current language so the new text renders in a matching typeface.
        TitleText.font = LanguageManager.GetFont();
        Description.font = LanguageManager.GetFont();
    }
}
