/*
 * Drives the three-entry title menu: Up and Down move a cursor sprite with a tween and enlarge the
 * selected text, A confirms, and the footer describes the selected entry. Holding a key repeats
 * the move after a frame countdown. Each cursor move is queued as an action, and Update runs them
 * one at a time after the previous tween ends. A press during a tween kills it and queues a new
 * move, and a confirm during a tween is delayed until most of the move has played. Choosing start
 * may first show a theme-release dialog before the level-select canvas.
 */
using DG.Tweening; // DOTweenを入れる
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class TitleScene : MonoBehaviour
{
	[SerializeField]
	private Text StartGame;

	[SerializeField]
	private Text HowToPlay;

	[SerializeField]
	private Text Option;

	[SerializeField]
	private SpriteRenderer MenuCursor;

	/// <summary>
	/// Static, so the selected entry stays the same when the title scene is reloaded; Start and
	/// OnEnable restore the cursor and font sizes from it.
	/// </summary>
	private static int MenuCursorNum;

	[SerializeField]
	private Canvas TitleCanvas;
	[SerializeField]
	private Canvas SelectLevelCanvas;

	InputManager inputManager;

	private FooterCanvasController FooterController;

	private const int SelectedFontSize = 48;
	private const int NonSelectedFontSize = 42;
	
	/// <summary>
	/// Frame countdown for key repeat, where -1 turns repeat off. A press sets it to 20, and once
	/// Update has counted it down to 0, a held key moves the cursor again each time movement is
	/// handled.
	/// </summary>
	private int getKeyTime = -1;
	private const int EnableGetKeyTime = 20;

	SavedataManager saveDataManager;

	/// <summary>
	/// When set, the level-select dialog opens right away as this scene starts, and Start clears
	/// it.
	/// </summary>
	public static bool WithLevelSelect;

	[SerializeField]
	private GameObject ThemeDialog;
	[SerializeField]
	private GameObject ClearNumParent;

	[SerializeField]
	private GameObject TitleParent;

	/// <summary>
	/// False while the theme dialog waits for a confirm press; the end of its fade-in clears it so
	/// that A is ignored until then.
	/// </summary>
	private bool ThemeBtnFlag = true;

	/// <summary>
	/// True while a queued move's tween runs; Update returns before the queue and normal input
	/// until OnComplete clears it.
	/// </summary>
	private bool IsCursorAction;

	private int AllMenuNum = 3;

	private int[] MenuCursorPositions = new int[] { -670, -770, -870 };

	private float AnimDuration = 0.1f;

    Queue<Action> CursorActionQueue = new Queue<Action>();

	/// <summary>
	/// Counts moves that interrupted a running tween and is reset when a queued move finishes.
	/// Together with priorWaitTime it holds back normal cursor input right after such a move.
	/// </summary>
	private int PriorNum;
	private Tween now_tween;

	/// <summary>
	/// Static: on the first title visit input waits 1.5 s, and on later visits 0.25 s.
	/// </summary>
	public static bool FromSplash = true;

	private void OnEnable()
	{
		MenuCursor.gameObject.SetActive(true);
		HideLRButton();
		SetFooterText();
		ClearNumParent.transform.DOLocalMoveX(-1550, 0.5f);
		for (int i = 0; i < AllMenuNum; i++)
		{
			ChangeFontSize(i, (i == MenuCursorNum));
		}
	}

	private int priorWaitTime;

	// Start is called before the first frame update
	void Start()
	{
		inputManager = InputManager.GetInputManager();
		inputManager.SetShowInputLog(false);

		SoundManager.GetSoundManager().PlayBgmIfNeed(BgmName.Title);

		saveDataManager = SavedataManager.GetSavedataManager();

		// A zero-length tween puts the cursor on the stored entry at once.
		MenuCursor.transform.DOMoveY(MenuCursorPositions[MenuCursorNum], 0);
        if (WithLevelSelect)
        {
            WithLevelSelect = false;
            canInput = true;
            ShowSelectLevelDialog();
        }

        // A coroutine can't be started on an inactive object, so the input delay is started only
        // when the object is active.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DelayInputAble());
        }

		var prefab = AssetLoader.Load<GameObject>("title/title_logo_prefab");
		var logo = GameObject.Instantiate(prefab);
		logo.transform.SetParent(TitleParent.transform);
		logo.transform.localPosition = new Vector3(0, 0, 0);
		logo.transform.localScale = new Vector3(1, 1, 1);
	}

    private IEnumerator DelayInputAble()
    {
        float delay = FromSplash ? 1.5f : 0.25f;
        FromSplash = false;
        yield return new WaitForSecondsRealtime(delay);
        canInput = true;
    }

    private bool canInput = false;
	void Update()
	{
        if (!canInput)
        {
            return;
        }



        if (getKeyTime > 0)
		{
			getKeyTime--;
		}
		// Releasing a direction, or holding both, turns repeat off until the next press.
		if ((inputManager.GetKeyUp(InputManager.Key.Up)) ||
			(inputManager.GetKeyUp(InputManager.Key.Down)) ||
			(inputManager.GetKey(InputManager.Key.Up) && inputManager.GetKey(InputManager.Key.Down)))
		{
			getKeyTime = -1;
		}

        // Counts down only after the queued move has finished and PriorNum is back to 0.
        if (PriorNum == 0 && priorWaitTime > 0)
        {
            priorWaitTime--;
        }

        if (ThemeDialog.activeInHierarchy)
        {
            UpdateForThemeDialog();
        }
        else
        {
            if (SelectLevelCanvas.gameObject.activeInHierarchy)
            {
                return;
            }

            // While a tween runs, a new Up or Down press interrupts it, and A acts only after 80%
            // of the move has played. For example, 0.03 s into a 0.1 s move gives 0.08 - 0.03 =
            // 0.05 s of delay.
            if (now_tween != null)
            {
                if (MoveCursorWithKeyInPrior())
                {
                    return;
                }
                if (inputManager.GetKeyDown(InputManager.Key.A) || inputManager.GetKeyDown(InputManager.Key.SubA))
                {
                    float remaining = AnimDuration * 0.8f - now_tween.fullPosition;
                    if (remaining < 0.0f)
                    {
                        remaining = 0.0f;
                    }
                    StartCoroutine(DelayUpdateButton(remaining));
                }
            }
            if (IsCursorAction)
            {
                return;
            }

            // At most one queued action runs per frame, and confirm and movement are checked only
            // when the queue is empty.
            if (CursorActionQueue.Count > 0)
            {
                CursorActionQueue.Dequeue()();
            }
            else
            {
                if (UpdateButton())
                {
                    return;
                }

                // After an interrupted move, normal movement waits until PriorNum is reset and the
                // 15-frame wait has run out.
                if (PriorNum != 0 || priorWaitTime != 0)
                {
                    return;
                }

                MoveCursorWithKey();
            }
        }
    }

    /// <summary>
    /// Acts only once the fade-in has cleared ThemeBtnFlag. It saves the released theme number,
    /// clears the release flag, flashes the button, then fades the dialog out and deactivates it.
    /// Setting the flag back at once makes further presses during the animation do nothing.
    /// </summary>
    private void UpdateForThemeDialog()
    {
        if (inputManager.GetKeyDown(InputManager.Key.A) || inputManager.GetKeyDown(InputManager.Key.SubA))
        {
            if (!ThemeBtnFlag)
            {
                saveDataManager.SetReleasedThemeNum(saveDataManager.GetThemeReleaseFlag());
                saveDataManager.SetThemeReleaseFlag(0);
                ThemeBtnFlag = true;
                SoundManager.GetSoundManager().PlaySe(SeName.TitleDecide);
                var button = ThemeDialog.transform.Find("Bottun/Image").GetComponent<Image>();
                button.DOFade(1f, 0.125f).OnComplete(() => {
                    button.DOFade(0.6f, 0.125f).OnComplete(() => {
                        ThemeDialog.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(() => {
                            ThemeDialog.SetActive(false);
                        });
                    });
                });
            }
        }
    }

    /// <summary>
    /// Returns true on a confirm press so that Update stops for this frame. Entry 0 opens level
    /// select inside this scene, while entries 1 and 2 load other scenes.
    /// </summary>
    private bool UpdateButton()
	{
		if (inputManager.GetKeyDown(InputManager.Key.A) || inputManager.GetKeyDown(InputManager.Key.SubA))
		{
            SoundManager.GetSoundManager().PlaySe(SeName.TitleDecide);

            switch (MenuCursorNum)
			{
				case 0:
					ShowSelectLevelDialog();
					break;
				case 1:
					SceneManager.LoadScene("HowToPlay");
					break;
				case 2:
					SceneManager.LoadScene("Option");
					break;
			}
			return true;
		}
        return false;
	}

	/// <summary>
	/// Plays the confirm sound at once but picks the menu action only after the delay, reading
	/// MenuCursorNum at that point.
	/// </summary>
	private IEnumerator DelayUpdateButton(float delay)
    {
        SoundManager.GetSoundManager().PlaySe(SeName.TitleDecide);        

        yield return new WaitForSeconds(delay);

        switch (MenuCursorNum)
        {
            case 0:
                ShowSelectLevelDialog();
                break;
            case 1:
                SceneManager.LoadScene("HowToPlay");
                break;
            case 2:
                SceneManager.LoadScene("Option");
                break;
        }        
    }

	/// <summary>
	/// Up and Down wrap around, so from entry 0 Up gives (0+3-1)%3 = 2. Font sizes change at once,
	/// while the cursor tween is queued for Update. Reaching the first or last entry turns key
	/// repeat off.
	/// </summary>
	private void MoveCursorWithKey()
	{
		bool isMove = false;
		if ((inputManager.GetKeyDown(InputManager.Key.Up)) ||
			(inputManager.GetKey(InputManager.Key.Up) && getKeyTime == 0))
		{
			ChangeFontSize(MenuCursorNum, false);
			MenuCursorNum = ((MenuCursorNum + AllMenuNum - 1) % AllMenuNum);
			ChangeFontSize(MenuCursorNum, true);

			isMove = true;
			if (inputManager.GetKeyDown(InputManager.Key.Up))
			{
				getKeyTime = EnableGetKeyTime;
			}
			if (MenuCursorNum == 0)
			{
				getKeyTime = -1;
			}
		}
		if ((inputManager.GetKeyDown(InputManager.Key.Down)) ||
			(inputManager.GetKey(InputManager.Key.Down) && getKeyTime == 0))
		{
			ChangeFontSize(MenuCursorNum, false);
			MenuCursorNum = ((MenuCursorNum + 1) % AllMenuNum);
			ChangeFontSize(MenuCursorNum, true);

			isMove = true;
			if (inputManager.GetKeyDown(InputManager.Key.Down))
			{
				getKeyTime = EnableGetKeyTime;
			}
			if (MenuCursorNum == (AllMenuNum - 1))
			{
				getKeyTime = -1;
			}
		}

		if(isMove)
        {
            CursorActionQueue.Enqueue(() => {
                IsCursorAction = true;
                SoundManager.GetSoundManager().PlaySe(SeName.TitleCursor);
                now_tween = MenuCursor.transform.DOMoveY(MenuCursorPositions[MenuCursorNum], AnimDuration).OnComplete(() => {
					now_tween = null;
                    SetFooterText();
                    IsCursorAction = false;
                    PriorNum = 0;
                });
            });            
        }
	}

	/// <summary>
	/// Handles only fresh Up or Down presses while a tween runs. It kills that tween, counts the
	/// interruption in PriorNum, sets a 15-frame wait and queues a move to the new entry. Returns
	/// true when the cursor moved.
	/// </summary>
	private bool MoveCursorWithKeyInPrior()
    {
        bool isMove = false;
        if ((inputManager.GetKeyDown(InputManager.Key.Up)))
        {
            ChangeFontSize(MenuCursorNum, false);
            MenuCursorNum = ((MenuCursorNum + AllMenuNum - 1) % AllMenuNum);
            ChangeFontSize(MenuCursorNum, true);

            isMove = true;
            getKeyTime = EnableGetKeyTime;
            if (MenuCursorNum == 0)
            {
                getKeyTime = -1;
            }
        }
        if ((inputManager.GetKeyDown(InputManager.Key.Down)))
        {
            ChangeFontSize(MenuCursorNum, false);
            MenuCursorNum = ((MenuCursorNum + 1) % AllMenuNum);
            ChangeFontSize(MenuCursorNum, true);

            isMove = true;
            getKeyTime = EnableGetKeyTime;
            if (MenuCursorNum == (AllMenuNum - 1))
            {
                getKeyTime = -1;
            }
        }
        if (isMove)
        {
            // Cleared here because a killed tween doesn't fire OnComplete; without this, Update
            // would never run the new queued move.
            IsCursorAction = false;
            now_tween.Kill();
            now_tween = null;
            PriorNum++;
            priorWaitTime = 15;

            CursorActionQueue.Enqueue(() => {
                IsCursorAction = true;
                SoundManager.GetSoundManager().PlaySe(SeName.TitleCursor);
                now_tween = MenuCursor.transform.DOMoveY(MenuCursorPositions[MenuCursorNum], AnimDuration).OnComplete(() => {
                    now_tween = null;
                    SetFooterText();
                    IsCursorAction = false;
                    PriorNum = 0;
                });
            });
        }
		return isMove;
    }

	/// <summary>
	/// Tweens the entry's font size to 48 or 42 over 80% of the move time, and an unknown index
	/// falls back to the start entry.
	/// </summary>
	private void ChangeFontSize(int menu_num, bool is_big)
	{
		Text target;
		switch (menu_num)
		{
			case 0:
				target = StartGame;
				break;
			case 1:
				target = HowToPlay;
				break;
			case 2:
				target = Option;
				break;
			default:
				target = StartGame;
				break;
		}

		DOTween.To(
			() => target.fontSize,
			(x) => target.fontSize = x,
			is_big ? SelectedFontSize : NonSelectedFontSize,
			AnimDuration * 0.8f);
	}

	private void ShowSelectLevelDialog()
	{
		int releaseTheme = saveDataManager.GetThemeReleaseFlag();

		// With a theme waiting to be released, the dialog is shown first and the switch to level
		// select is queued. Update reaches the queue only after the dialog has been deactivated.
		if (releaseTheme != 0)
		{
			ShowThemeReleaseDialog(releaseTheme);
            CursorActionQueue.Enqueue(() => {
                MenuCursor.gameObject.SetActive(false);
                TitleCanvas.gameObject.SetActive(false);
                TitleCanvas.enabled = true;//DestroyTimingbug
                SelectLevelCanvas.gameObject.SetActive(true);
                var cg = SelectLevelCanvas.GetComponent<CanvasGroup>();
                cg.alpha = 0;
                cg.DOFade(1f, 0.5f);
                SetFooterTextForStageSelect();
            });
		}
		else
		{
			MenuCursor.gameObject.SetActive(false);
			TitleCanvas.gameObject.SetActive(false);
			TitleCanvas.enabled = true;//DestroyTimingbug
			SelectLevelCanvas.gameObject.SetActive(true);
			var cg = SelectLevelCanvas.GetComponent<CanvasGroup>();
			cg.alpha = 0;
			cg.DOFade(1f, 0.5f);
			SetFooterTextForStageSelect();
		}
	}

	private void ShowThemeReleaseDialog(int theme_num)
	{
		AchievementChecker.ThemeReleaseAchievement(theme_num);
		MenuCursor.gameObject.SetActive(false);
		// Turns off the title canvas's drawing while the dialog shows; the level-select switch
		// turns it back on when it deactivates the canvas object.
		TitleCanvas.enabled = false;
		ThemeDialog.SetActive(true);
		ThemeDialog.GetComponent<CanvasGroup>().DOFade(1f, 1f).OnComplete(() => {
			ThemeBtnFlag = false;
		});
		var themeImage = ThemeDialog.transform.Find("ThemeImage").GetComponent<Image>();
		themeImage.sprite = AssetLoader.Load<Sprite>("option/ui_option_icon_theme_" + theme_num + "_selected");
		themeImage.GetComponentInChildren<Text>().text = TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Option, "theme_" + theme_num);
		themeImage.GetComponentInChildren<Text>().font = LanguageManager.GetFont();
		FooterController.ChangeDescriptionFreeText(string.Empty);
	}

	/// <summary>
	/// The first footer helper called creates the shared footer controller. The description key
	/// follows the selected entry, and the button text shows the decide label.
	/// </summary>
	private void SetFooterText()
	{
		if (FooterController == null)
		{
			FooterController = new FooterCanvasController();
		}

		string text;
		switch (MenuCursorNum)
		{
			case 0:
				text = "start_menu_start"; break;
			case 1:
				text = "start_menu_howto"; break;
			case 2:
				text = "start_menu_option"; break;
			default:
				text = string.Empty; break;
		}

		FooterController.ChangeDescription(text);
		FooterController.ChangeBtnText(TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Common, "footer_decide"), string.Empty);
	}

	private void SetFooterTextForStageSelect()
	{
		if (FooterController == null)
		{
			FooterController = new FooterCanvasController();
		}
		FooterController.ChangeDescription(string.Empty);
	}

	private void HideLRButton()
	{
		if (FooterController == null)
		{
			FooterController = new FooterCanvasController();
		}
		// Empty texts for L and R clear those footer buttons on the title menu.
		FooterController.ChangeBtnTextFree(new Dictionary<string, string>() { { "L", string.Empty }, { "R", string.Empty } });
	}

}
