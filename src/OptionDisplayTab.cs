/*
 * Runs the display page of the options screen, which has two rows: theme (row 0) and language (row
 * 1). Each frame, UpdateWithInput reads keys and either moves the row cursor, changes the setting
 * on the current row, or applies a saved theme. Visual steps are queued as closures in
 * CursorActionQueue and run one per frame, only while IsCursorAction is false; each closure sets
 * that flag until its tween ends. A fresh Up/Down press during a running cursor tween kills the
 * tween and queues a new move. Setting changes made during a tween are delayed by a coroutine so
 * they land near the tween's end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;


public class OptionDisplayTab : BaseTabPage {
	// セーブデータ
	SavedataManager Savedata;

	// SoundManager
	SoundManager soundManager;

	// カーソル
	[SerializeField]
	SpriteRenderer MenuCursor;
	// カーソルの位置
	readonly int[] MenuCursorPositionsY = {
		326, 30
	};
	/// <summary>
	/// Length in seconds of the cursor move and its fade; also the base for the delayed-change
	/// timing in UpdateWithInput.
	/// </summary>
	const float AnimDuration = 0.1f;
	// 現在のカーソル位置
	int MenuCursorNum = 0;

	// 現在の言語
	int now_lang;

	// テーマ
	[SerializeField]
	GameObject ThemeParent, ThemeArrows;
	// 矢印の位置
	readonly int[] ThemeArrowPositionX = {
		0, 250, 500, 750
	};
	/// <summary>
	/// Theme index under the arrows, clamped to 0..ThemeArrowPositionX.Length-1; it is saved only
	/// when confirmed with A.
	/// </summary>
	int ThemeParam = 0;

	// 言語
	[SerializeField]
	Text LanguageText;
	/// <summary>
	/// Indexed by LanguageParam, which is also cast to LanguageManager.LangName, so the order here
	/// must match that enum.
	/// </summary>
	string[] LangText = {"日本語", "English", "中文(简体字)", "中文(繁體字)"};
	const int LangKindNum = 4;
	int LanguageParam = 0;

	/// <summary>
	/// Number of UpdateWithInput calls a newly pressed Up/Down must be held before it starts
	/// repeating.
	/// </summary>
	const int EnableGetKeyTime = 20;
	FooterCanvasController FooterController;

	// カーソルを連続で動かないように
	bool IsCursorAction = false;
	/// <summary>
	/// Each closure runs on a later frame than the one that queued it, so values such as
	/// MenuCursorNum and LanguageParam are read when the closure runs.
	/// </summary>
	Queue<System.Action> CursorActionQueue = new Queue<System.Action>();
	// プリスト用
	int PriorNum = 0;
	/// <summary>
	/// Counts down only once PriorNum is back to 0; while above 0, MoveCursor is skipped and held
	/// keys go to ChangeSetting.
	/// </summary>
	int priorWaitTime = 0;
	/// <summary>
	/// -1 disables held-key repeat, a positive value counts down, and 0 lets a held Up/Down move
	/// the cursor again.
	/// </summary>
	int getKeyTime = -1;
	GameObject ThemeSelectEffect;

	//アニメーション制御用
	Tween now_tween=null;

	/// <summary>
	/// Runs before OnEnable and Start, so the managers and effect prefab are ready when they use
	/// them.
	/// </summary>
	private void Awake() {
		Savedata = SavedataManager.GetSavedataManager();
		soundManager = SoundManager.GetSoundManager();
		now_lang = LanguageManager.GetSystemLanguage();
		ThemeSelectEffect = AssetLoader.Load<GameObject>("ingame/effect_put");
	}
	
	/// <summary>
	/// Each time the tab is shown, the cursor snaps to row 0 with no tween and the child sprite
	/// gets the row-0 alpha.
	/// </summary>
	private void OnEnable()
	{
		MenuCursorNum = 0;
        Vector3 pos = MenuCursor.transform.localPosition;
        pos.y = MenuCursorPositionsY[MenuCursorNum];
        MenuCursor.transform.localPosition = pos;
		MenuCursor.transform.Find("CursorChild").GetComponentInChildren<SpriteRenderer>().color = new Color(1, 1, 1, 0.7058824f);
		SetFooterText();
		// Passing true redraws the theme icons without spawning the selection particle.
		UpdateTheme(true);
	}

	// Use this for initialization
	void Start () {
        // Reloads the saved theme so the arrows start on it rather than on an unconfirmed choice.
        ThemeParam = Savedata.GetTheme();
        UpdateThemeCursor();

        LanguageParam = LanguageManager.GetSystemLanguage();
        LanguageText.text = LangText[LanguageParam];
        LanguageText.font = LanguageManager.GetFontWithLangName((LanguageManager.LangName)LanguageParam);
		Debug.Log("Display start");
	}

	/// <summary>
	/// Order matters: counters update first, then confirm keys, then interrupting cursor input
	/// while a tween runs, then queued visuals, then theme confirmation, then cursor movement, and
	/// last left/right changes. Each early return keeps one frame from doing two of these.
	/// </summary>
	public override void UpdateWithInput(InputManager input_manager) {
		if (getKeyTime > 0) {
			getKeyTime --;
		}
		// Releasing Up or Down, or holding both at once, stops the held-key repeat.
		if (input_manager.GetKeyUp(InputManager.Key.Up) || input_manager.GetKeyUp(InputManager.Key.Down) || input_manager.GetKey(InputManager.Key.Up) && input_manager.GetKey(InputManager.Key.Down)) {
			getKeyTime = -1;
		}

		// プライオリティを有効にする
		if (PriorNum == 0 && priorWaitTime > 0) {
			priorWaitTime --;
		}

		// 設定色々
		if (input_manager.GetKeyDown(InputManager.Key.B) || input_manager.GetKeyDown(InputManager.Key.Plus) || input_manager.GetKeyDown(InputManager.Key.Minus)) {
			// Saves regardless of the row or any running animation.
			ConfirmSetting();
		}

		// 面倒
		if (now_tween != null) {
			// A fresh Up/Down press takes over the running cursor tween.
			if (MoveCursorWithKeyInPrior(input_manager)) {
				return;
			}
			// 連続で呼べる
			float sec = AnimDuration * 0.8f - now_tween.fullPosition;
			// Schedules the change for 80% of the tween length. Example: fullPosition 0.03 gives
			// 0.08 - 0.03 = 0.05 s, and fullPosition 0.09 gives a negative value, clamped to 0.
			if (sec < 0) sec = 0;
			StartCoroutine(DelayChangeSetting(input_manager, sec));
		}

		// アニメーション中は操作不可
		if (IsCursorAction) {
			return;
		}
		// 上下カーソルを操作している場合は先にそちらを処理
		if (CursorActionQueue.Count > 0) {
			// Runs one queued visual step per frame.
			CursorActionQueue.Dequeue()();
			return;
		}
		// テーマ変更
		if (UpdateTheme(input_manager)) {
			return;
		}

		// プリオリティがないとき、カーソルの移動が先
		if (PriorNum == 0 && priorWaitTime == 0 && MoveCursor(input_manager)) {
			return;
		}
		// カーソルの移動後
		ChangeSetting(input_manager);
	}

	private bool MoveCursor(InputManager input_manager) {
		bool IsUpdate = false;
		// 上下カーソル
		if (input_manager.GetKeyDown(InputManager.Key.Up) || input_manager.GetKey(InputManager.Key.Up) && getKeyTime == 0) {
			// 鍵盤操作のために押しっぱ時間制限
			MenuCursorNum = (MenuCursorNum + MenuCursorPositionsY.Length - 1) % MenuCursorPositionsY.Length;
			// Adding Length - 1 before the modulo wraps upward without going negative. With two
			// rows, row 0 gives (0 + 2 - 1) % 2 = 1.
			IsUpdate = true;
			if (input_manager.GetKeyDown(InputManager.Key.Up)) {
				// Only a new press arms the repeat timer; a repeat leaves getKeyTime at 0, so the
				// cursor keeps moving every call while the key is held.
				getKeyTime = EnableGetKeyTime;
			}
			// 楽ちん処理
		if (MenuCursorNum == 0) {
				// Reaching the top row turns repeat off, so a held Up stops there.
				getKeyTime = -1;
			}
		}

		// 上下カーソル
		if (input_manager.GetKeyDown(InputManager.Key.Down) || input_manager.GetKey(InputManager.Key.Down) && getKeyTime == 0) {
			MenuCursorNum = (MenuCursorNum + 1) % MenuCursorPositionsY.Length;
			IsUpdate = true;
			if (input_manager.GetKeyDown(InputManager.Key.Down)) {
				getKeyTime = EnableGetKeyTime;
			}
			// 楽ちん処理
			if (MenuCursorNum == MenuCursorPositionsY.Length - 1) {
				getKeyTime = -1;
			}
		}
		
		if (IsUpdate) {
			// The move is queued, not started, so it begins on a later frame once no other visual
			// is running.
			CursorActionQueue.Enqueue(
				() => {
					soundManager.PlaySe(SeName.OptionCursor);
					IsCursorAction = true;
					// On completion the tween clears the busy state, refreshes the footer for the
					// new row, and resets PriorNum, which lets priorWaitTime start counting down.
					now_tween=MenuCursor.transform.DOLocalMoveY(MenuCursorPositionsY[MenuCursorNum], AnimDuration).OnComplete(
						() => {
							now_tween = null;
							IsCursorAction = false;
							SetFooterText();
							PriorNum = 0;
						}
					);
					// リセットボタンを選択したらカーソルの見た目が変化させる
					if (MenuCursorNum == 0) {
						MenuCursor.transform.Find("CursorChild").GetComponentInChildren<SpriteRenderer>().DOFade(0.7058824f, AnimDuration);
					}
					else {
						MenuCursor.transform.Find("CursorChild").GetComponentInChildren<SpriteRenderer>().DOFade(0f, AnimDuration);
					}
				}
			);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handles only fresh presses (not held keys) while a tween runs, and returns true so the
	/// caller skips the rest of the frame.
	/// </summary>
	private bool MoveCursorWithKeyInPrior(InputManager input_manager) {
		bool IsUpdate = false;
		// 上下カーソル
		if (input_manager.GetKeyDown(InputManager.Key.Up)) {
			// 鍵盤操作のために押しっぱ時間制限
			MenuCursorNum = (MenuCursorNum + MenuCursorPositionsY.Length - 1) % MenuCursorPositionsY.Length;
			IsUpdate = true;
			getKeyTime = EnableGetKeyTime;
			if (MenuCursorNum == 0) {
				getKeyTime = -1;
			}
		}

		// 上下カーソル
		if (input_manager.GetKeyDown(InputManager.Key.Down) ) {
			MenuCursorNum = (MenuCursorNum + 1) % MenuCursorPositionsY.Length;
			IsUpdate = true;
			getKeyTime = EnableGetKeyTime;
			if (MenuCursorNum == MenuCursorPositionsY.Length - 1) {
				getKeyTime = -1;
			}
		}
		
		if (IsUpdate) {
			// Kills the running tween before its OnComplete runs, so the busy flag is cleared here
			// and the queued move can start on the next frame.
			IsCursorAction = false;
			now_tween.Kill();
			now_tween = null;
			PriorNum ++;
			// After the replacement move finishes, MoveCursor stays blocked for 15 more calls.
			priorWaitTime = 15;
			CursorActionQueue.Enqueue(
				() => {
					soundManager.PlaySe(SeName.OptionCursor);
					IsCursorAction = true;
					now_tween=MenuCursor.transform.DOLocalMoveY(MenuCursorPositionsY[MenuCursorNum], AnimDuration).OnComplete(
						() => {
							now_tween = null;
							IsCursorAction = false;
							SetFooterText();
							PriorNum = 0;
						}
					);
					// リセットボタンを選択したらカーソルの見た目が変化させる
					if (MenuCursorNum == 0) {
						MenuCursor.transform.Find("CursorChild").GetComponentInChildren<SpriteRenderer>().DOFade(0.7058824f, AnimDuration);
					}
					else {
						MenuCursor.transform.Find("CursorChild").GetComponentInChildren<SpriteRenderer>().DOFade(0f, AnimDuration);
					}
				}
			);
		}
		return IsUpdate;
	}

	/// <summary>
	/// Left and Right are checked separately, so pressing both in one frame applies both changes. A
	/// or SubA acts like Right only on the language row.
	/// </summary>
	private void ChangeSetting(InputManager input_manager) {
		if (input_manager.GetKeyDown(InputManager.Key.Left)) {
			ChangeSetting(true);
		}
		if (input_manager.GetKeyDown(InputManager.Key.Right) || (MenuCursorNum == 1 && (input_manager.GetKeyDown(InputManager.Key.A) || input_manager.GetKeyDown(InputManager.Key.SubA)))) {
			ChangeSetting(false);
		}
	}

	/// <summary>
	/// Reads the keys right away and plays the sound at once, but applies the change after the
	/// wait. The row used is the one current when the wait ends. Right or A wins over Left if both
	/// are pressed.
	/// </summary>
	private IEnumerator DelayChangeSetting(InputManager input_manager, float delay) {
		int input = 0;
		if (input_manager.GetKeyDown(InputManager.Key.Left)) {
			input = 1;
		}
		if (input_manager.GetKeyDown(InputManager.Key.Right) || (input_manager.GetKeyDown(InputManager.Key.A) || input_manager.GetKeyDown(InputManager.Key.SubA)) && (MenuCursorNum == 1 || MenuCursorNum == 2)) {
			input = 2;
		}
		if (input != 0) {
			soundManager.PlaySe(SeName.OptionChange);
		}
		// Also called with 0 seconds, which still waits until the next frame.
		yield return new WaitForSeconds(delay);
		if (input == 1) {
			DelayChangeSetting(true);
		}
		else if (input == 2) {
			DelayChangeSetting(false);
		}
	}

	/// <summary>
	/// Plays the change sound even when the theme arrows are already at an end and nothing moves.
	/// </summary>
	private void ChangeSetting(bool isLeft) {
		switch(MenuCursorNum) {
			case 0:
				ChangeThemeCursor(isLeft);
				break;
			case 1:
				ChangeLanguage(isLeft);
				BlinkCursor();
				break;
		}
		soundManager.PlaySe(SeName.OptionChange);
	}

	/// <summary>
	/// Same as ChangeSetting(bool), but with no sound and no blink, because the coroutine already
	/// played the sound.
	/// </summary>
	private void DelayChangeSetting(bool isLeft) {
		switch(MenuCursorNum) {
			case 0:
				ChangeThemeCursor(isLeft);
				break;
			case 1:
				ChangeLanguage(isLeft);
				break;
		}
	}

	/// <summary>
	/// Clamps without wrapping, unlike ChangeLanguage.
	/// </summary>
	private void ChangeThemeCursor(bool isLeft) {
		if (isLeft) {
			ThemeParam--;
			if (ThemeParam < 0)
				ThemeParam = 0;
		}
		else {
			ThemeParam++;
			if (ThemeParam > ThemeArrowPositionX.Length - 1)
				ThemeParam = ThemeArrowPositionX.Length - 1;
		}
		UpdateThemeCursor();
	}

	private void UpdateThemeCursor() {
		Vector3 arrow_pos = ThemeArrows.transform.localPosition;
		// Centres the arrows: index 2 gives 500 - 375 = 125.
		arrow_pos.x = ThemeArrowPositionX[ThemeParam] - 375;
		ThemeArrows.transform.localPosition = arrow_pos;
	}

	/// <summary>
	/// Returns true only when a new theme is saved, which ends that frame's input handling.
	/// </summary>
	private bool UpdateTheme(InputManager input_manager) {
		// テーマ決定ボタン --------未解禁のテーマもすり抜け対策できてた
		if (input_manager.GetKeyDown(InputManager.Key.A) || input_manager.GetKeyDown(InputManager.Key.SubA)) {
			if (MenuCursorNum == 0) {
				// GetReleasedThemeNum is treated as the highest unlocked index, matching the i <=
				// ReleasedNum check in UpdateTheme(bool).
				if (ThemeParam == Savedata.GetTheme() || ThemeParam > Savedata.GetReleasedThemeNum()) {
					soundManager.PlaySeInterrupt(SeName.GameNgAlert);
					return false;
				}
				Savedata.SetTheme(ThemeParam);
				// Redraws the icons with isOnEnable false, so the particle plays on the new theme.
				UpdateTheme();
				soundManager.PlaySeInterrupt(SeName.OptionThemeDecide);
				BlinkCursor();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// テーマを変更したときに実行してUIを更新
	/// </summary>
	/// <param name="isOnEnable"></param>
	private void UpdateTheme(bool isOnEnable = false) {
		// Looks up the children named Theme0 to Theme3, so ThemeParent must have all four.
		int ReleasedNum = Savedata.GetReleasedThemeNum();
		int NowThemeNum = Savedata.GetTheme();
		for (int i = 0; i < 4; i ++) {
			Transform parent = ThemeParent.transform.Find("Theme" + i);
			
			// 解禁しているか
			string image_name;
			// Unlocked themes show their own icon, with a _selected suffix for the active one, and
			// a localized name.
			if (i <= ReleasedNum) {
				image_name = "ui_option_icon_theme_" + i;
				if (i == NowThemeNum)
					image_name += "_selected";
				Text text = parent.GetComponentInChildren<Text>();
				text.fontSize = 24;
				text.text = TextManager.GetText(now_lang, TextManager.Scene.Option, "theme_" + i);
                text.font = LanguageManager.GetFont();
			}
			else {
				image_name = "ui_option_icon_theme_locked";
				Text text = parent.GetComponentInChildren<Text>();
				text.fontSize = 20;
				string message = TextManager.GetText(now_lang, TextManager.Scene.Option, "conditions");
				// Clear counts: 10 for theme 2, 30 for theme 3, and 0 for any other locked index.
				int need_clear_num = 0;
				if (i == 2)
					need_clear_num = 10;
				if (i == 3)
					need_clear_num = 30;
				// Inserts the count where the localized condition text has the ○ mark.
				text.text = message.Replace("○", need_clear_num.ToString());
                text.font = LanguageManager.GetFont();
			}
			parent.GetComponent<Image>().sprite = AssetLoader.Load<Sprite>("option/" + image_name);

			// 選択中のテーマのみ
			if (i == NowThemeNum) {
				// 文字色を白色にする
				parent.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);

				// The effect is shrunk to 70%, placed 12.5 units below the icon, rotated 90
				// degrees, made the first child so UI draws it behind its siblings, and destroyed
				// after 1 second.
				if (!isOnEnable) {
					// パーティクル
					GameObject obj = Instantiate(ThemeSelectEffect, ThemeParent.transform);
					Vector2 size = obj.GetComponent<RectTransform>().sizeDelta;
					size *= 0.7f;
					obj.GetComponent<RectTransform>().sizeDelta = size;
					obj.transform.position = parent.transform.position + new Vector3(0, -12.5f);
					obj.transform.Rotate(new Vector3(0, 0, 90));
					obj.transform.SetAsFirstSibling();
					Destroy(obj, 1f);
				}

			}
			else {
				// 文字色を通常色にする
				parent.GetComponentInChildren<Text>().color = new Color32(167, 151, 93, 255);
			}
		}
	}

	/// <summary>
	/// Wraps around: Left from 0 gives 3, and Right from 3 gives 0.
	/// </summary>
	private void ChangeLanguage(bool isLeft) {
		if (isLeft) {
			LanguageParam--;
			if (LanguageParam < 0)
				LanguageParam = LangKindNum-1;
		}
		else {
			LanguageParam++;
			if (LanguageParam > LangKindNum-1)
				LanguageParam = 0;
		}
		UpdateLanguage();
		// now_lang changes here, so theme labels use the new language the next time
		// UpdateTheme(bool) runs.
		LanguageManager.SetSystemLanguage(LanguageParam);
		now_lang = LanguageParam;
	}
	
	/// <summary>
	/// 言語を変更した時に実行してUIを更新
	/// </summary>
	private void UpdateLanguage() {
		// The queued closure reads LanguageParam when it runs, so quick presses can show the
		// latest value more than once.
		CursorActionQueue.Enqueue(
			() => {
				IsCursorAction = true;
				LanguageText.DOFade(0, 0.05f).OnComplete(
					() => {
						LanguageText.text = LangText[LanguageParam];
                        LanguageText.font = LanguageManager.GetFontWithLangName((LanguageManager.LangName)LanguageParam);
						LanguageText.DOFade(1, 0.05f).OnComplete(
							() => {
								IsCursorAction = false;
							}
						);
					}
				);
			}
		);
	}

	/// <summary>
	/// Only B, Plus or Minus call this; choices here are written through SavedataManager, but
	/// stored only when ConfirmSave runs.
	/// </summary>
	private void ConfirmSetting() {
		Debug.Log("Confirm Settings!!");
		Savedata.ConfirmSave();
	}

	private void SetFooterText() {
		// The controller is created lazily, on the first footer update.
		if (FooterController == null) {
			FooterController = new FooterCanvasController();
		}
		string message = "";
		// The footer text key depends on the row; any other row passes an empty key.
		switch (MenuCursorNum) {
			case 0:
				message = "option_menu_8";
				break;
			case 1:
				message = "option_menu_7";
				break;
		}
		FooterController.ChangeDescription(message);
	}

	/// <summary>
	/// Pulses the cursor to full alpha and back to 0.7058824 over 0.3 s; on the theme row the child
	/// sprite pulses too.
	/// </summary>
	private void BlinkCursor()
	{
		MenuCursor.DOFade(1, 0.15f).OnComplete(
			() => {
				MenuCursor.DOFade(0.7058824f, 0.15f);
			}
		);
		if (MenuCursorNum == 0)
		{
			Transform child_trans = MenuCursor.transform.Find("CursorChild");
			if (child_trans != null)
			{
				child_trans.GetComponent<SpriteRenderer>().DOFade(1, 0.15f).OnComplete(
					() =>
					{
						child_trans.GetComponent<SpriteRenderer>().DOFade(0.7058824f, 0.15f);
					}
				);
			}

		}
	}
}
