/*
 * Runs the options screen. Start registers the game and display pages with the tab dialog, sets
 * the footer's back label, and fades in the listed sprites and canvas groups over 0.25 s. Each
 * frame, Update passes input to the tab dialog, then plays a cancel sound and loads the title
 * scene when B, Plus or Minus is pressed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionScene : MonoBehaviour {

    [SerializeField]
    private SpriteRenderer GameTab;
    [SerializeField]
    private SpriteRenderer DisPlayTab;
    [SerializeField]
    private Text GameText;
    [SerializeField]
    private Text DisplayText;

    [SerializeField]
    private OptionGameTab GameScript;
    [SerializeField]
    private OptionDisplayTab DisplayScript;
    [SerializeField]
    private TabDialogFrame TabDialog;
    [SerializeField]
    List<SpriteRenderer> FadeSprite = new List<SpriteRenderer>();
    [SerializeField]
    List<CanvasGroup> FadeCanvasGroup = new List<CanvasGroup>();

    private InputManager inputManager;

    private void Start() {
        this.inputManager = InputManager.GetInputManager();
        this.inputManager.SetShowInputLog(false);

        // Each tab entry ties together a page script, that page's GameObject and its tab sprite.
        var GameDialog = new TabDialogFrame.TabDialogInner();
        GameDialog.PageScript = GameScript;
        GameDialog.PageObject = GameScript.gameObject;
        GameDialog.TabSprite = GameTab;
        this.TabDialog.SetTabList(GameDialog);

        var DisplayDialog = new TabDialogFrame.TabDialogInner();
        DisplayDialog.PageScript = DisplayScript;
        DisplayDialog.PageObject = DisplayScript.gameObject;
        DisplayDialog.TabSprite = DisPlayTab;
        this.TabDialog.SetTabList(DisplayDialog);

        this.SetFooterText();

        foreach (var sprite in FadeSprite) {
            // Keeps each sprite's colour as set in the scene and fades its alpha up from 0 over 0.25 s.
            var color = sprite.color;
            sprite.color = new Color(color.r, color.g, color.b, 0);
            sprite.DOFade(color.a, 0.25f);
        }
        foreach (var canvas in FadeCanvasGroup) {
            // Canvas groups go from 0 to fully opaque, unlike the sprites above, which return to
            // their scene alpha.
            canvas.alpha = 0;
            canvas.DOFade(1, 0.25f);
        }
    }

    private void Update() {
        this.TabDialog.UpdateWithInput(this.inputManager);

        // Checked only after the tab dialog has handled this frame's input.
        if (this.inputManager.GetKeyDown(InputManager.Key.B) || inputManager.GetKeyDown(InputManager.Key.Plus) || inputManager.GetKeyDown(InputManager.Key.Minus)) {
            SoundManager.GetSoundManager().PlaySe(SeName.SystemCancel);
            SceneManager.LoadScene("Title");
        }
    }

    private void SetFooterText() {
        var footer = new FooterCanvasController();
        // Only the right-hand button label is set, using the system language, while the game page
        // reads its language from save data.
        footer.ChangeBtnText(string.Empty, TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Footer, "option_back"));
    }
}
