/*
 * Runs the how-to-play screen. Start registers the rule and control pages with the tab dialog,
 * hides the backdrop objects, and fades sprites and canvas groups in, showing the backdrop once a
 * sprite fade ends. Each frame, Update sends input to the tab dialog. Outside a game, B, Plus or
 * Minus plays the cancel sound and loads the Title scene. ChangeFooterBtnText runs on enable and
 * is virtual, so a subclass can show its own footer label.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 遊び方のメインシーンのスクリプト
/// </summary>
public class HowToPlayScene : MonoBehaviour
{
    // 各タブ。Unityインスペクタから設定
    [SerializeField] SpriteRenderer RuleTab;
    [SerializeField] SpriteRenderer ControllTab;

    // 各タブのスクリプト。Unityインスペクタから設定
    [SerializeField] HowToPlayTab RuleScript;
    [SerializeField] HowToPlayTab ControllScript;

    /// <summary>
    /// タブダイアログ
    /// </summary>
    [SerializeField] protected TabDialogFrame TabDialog;

    /// <summary>
    /// 入力管理
    /// </summary>
    protected InputManager inputManager;

    /// <summary>
    /// ゲーム中かどうか、戻れるかどうか。
    /// </summary>
    public bool IsInGame;

    // フェードインさせるスプライトの配列
    [SerializeField] List<SpriteRenderer> FadeSprite = new List<SpriteRenderer>();

    // キャンバスグループ(アルファ値のみ決められる)でのフェードインさせるキャンバスグループ一覧
    [SerializeField] List<CanvasGroup> FadeCanvasGroup = new List<CanvasGroup>();

    // 背景部分を表示などにするスプライト
    [SerializeField] List<GameObject> BlackList = new List<GameObject>();


    // Start is called before the first frame update
    void Start()
    {
        // 入力管理シーンを取得。ほかのシーンにうつったら破棄される。
        inputManager = InputManager.GetInputManager();
        // ログは出力しない。(調整用のため)
        inputManager.SetShowInputLog(false);

        // タブダイアログに用意したタブなどの情報を設定
        TabDialogFrame.TabDialogInner ruleDialog = new TabDialogFrame.TabDialogInner();
        // Each registered entry ties together a page's script, its game object and its tab sprite.
        // The rule page is added before the control page.
        ruleDialog.PageScript = RuleScript;
        ruleDialog.PageObject = RuleScript.gameObject;
        ruleDialog.TabSprite = RuleTab;
        TabDialog.SetTabList(ruleDialog);

        TabDialogFrame.TabDialogInner controlDialog = new TabDialogFrame.TabDialogInner();
        controlDialog.PageScript = ControllScript;
        controlDialog.PageObject = ControllScript.gameObject;
        controlDialog.TabSprite = ControllTab;
        TabDialog.SetTabList(controlDialog);

        // Captured by every fade callback below, so only the first sprite fade to finish turns the
        // backdrop on. With an empty FadeSprite list the backdrop stays hidden.
        bool is_black_active = false;

        //  黒色表示部分を非表示にする。(後でフェードインさせる。)
        foreach(GameObject obj in BlackList)
        {
            obj.SetActive(false);
        }

        // スプライトレンダラーのフェードインを行う
        foreach(SpriteRenderer sr in FadeSprite)
        {
            // Only the sprite's own alpha is kept as the fade target; its colour is reset to white
            // and ends as white.
            Color col = sr.color;
            // 透明な白色を設定
            sr.color = new Color(1,1,1,0);
            // スプライトレンダラーをフェードインさせる
            sr.DOFade(col.a, 0.3f).OnComplete(() =>
            {
                // 一つでも完了したら、黒部分の表示を行う。
                if (is_black_active == false)
                {
                    is_black_active = true;
                    foreach (GameObject obj in BlackList)
                    {
                        obj.SetActive(true);
                    }
                }
            });
        }

        foreach (CanvasGroup cg in FadeCanvasGroup)
        {
            // 透明にしてからフェードインさせる
            cg.alpha = 0;
            // Canvas groups always fade to full opacity over 0.25 seconds, slightly faster than
            // the 0.3-second sprite fades.
            cg.DOFade(1, 0.25f);
        }
    }

    private void OnEnable()
    {
        ChangeFooterBtnText();
    }

    // Update is called once per frame
    void Update()
    {
        // ゲームの画面ではない場合、Bキーでタイトルへ戻る。
        if ((inputManager.GetKeyDown(InputManager.Key.B) || inputManager.GetKeyDown(InputManager.Key.Plus) || inputManager.GetKeyDown(InputManager.Key.Minus)) && IsInGame == false)
        {
            SoundManager.GetSoundManager().PlaySe(SeName.SystemCancel);
            SceneManager.LoadScene("Title"); // タイトルへ戻る
        }

        // タブのアップデートを行う。
        TabDialog.UpdateWithInput(inputManager);
    }

    /// <summary>
    /// This version passes an empty first argument and the common return text. The tutorial
    /// subclass passes "/" and the title's start text instead.
    /// </summary>
    protected virtual void ChangeFooterBtnText()
    {
        FooterCanvasController fcc = new FooterCanvasController();
        fcc.ChangeBtnText(string.Empty,TextManager.GetText(LanguageManager.GetSystemLanguage(),TextManager.Scene.Common,"footer_return"));
    }
}
