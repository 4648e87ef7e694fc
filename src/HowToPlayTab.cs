/*
 * Pages through the children of PagesParent, named page_0 onward, with Left and Right input. Each
 * turn slides the outgoing page out and the incoming page in with DOTween, and updates the Dot_
 * sprites and the dialog's arrows. OnEnable shows page 0 without animation, and OnDisable puts
 * every page back at x 0, which the slide offsets rely on. The running tweens and their target
 * pages are kept in fields, so a turn started mid-slide can hide the page still sliding in, and an
 * older completion callback does not hide the wrong page.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  遊び方シーンのタブ(ルール、あそびかた)のスクリプト
/// </summary>
public class HowToPlayTab : BaseTabPage
{
    /// <summary>
    /// タブリスト
    /// </summary>
    [SerializeField] TabDialogFrame TabDialog;
    /// <summary>
    /// 各ページが並べられた親オブジェクト
    /// </summary>
    [SerializeField] GameObject PagesParent;

    /// <summary>
    /// ページ切り替えのドット(任意)
    /// </summary>
    [SerializeField] GameObject DotsParent;
    /// <summary>
    /// Loaded in Awake, so they are set when OnEnable first calls ChangePage.
    /// </summary>
    private Sprite PageDotOn;
    private Sprite PageDotOff;


    /// <summary>
    /// Index of the shown page, kept by ChangePageWithInput between 0 and the child count of
    /// PagesParent minus one.
    /// </summary>
    private int PageNumber;
    /// <summary>
    /// ページ移動にかかる時間
    /// </summary>
    float PageMoveTime = 0.5f;
    FooterCanvasController FooterController;

    // フェードインを継続できるように、フェードインの処理を格納。
    private Tween NowFadeInTween;
    private Tween NowFadeOutTween;
    // 現在フェードイン中のノード。前のページに移行する際に非表示を強制的にさせなければならない。
    private GameObject NowFadeInTarget;
    private GameObject NowfadeOutTarget; // 上と同様

    // 改行スペースを日本語の場合、1.0fにすることがあるので、その場合のテキスト一覧
    [SerializeField] List<Text> LineSpaceChangeText = new List<Text>();

    private void OnEnable()
    {
        // ページ遷移に必要な情報の初期化
        PageNumber = 0;
        // ページの一番左、赤色の枠をフェードアウトさせる
        PagesParent.transform.Find("page_0").transform.Find("Fade").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        ChangePage();
        // ドットに対して表示
        if (DotsParent)
        {
            DotsParent.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        // メインの親の各ページの位置を計算式を崩さないように初期化
        // 各ページのx座標が0なら何もしない。0でない値はページの左右の隙間。
        for (int i = 0; i < PagesParent.transform.childCount; i++)
        {
            // Pages are looked up by "page_" plus the index, so the children must be named page_0
            // up to page_(count-1); a gap in the names makes Find return null.
            Transform tr = PagesParent.transform.Find("page_" + i);
            Vector3 pos = tr.localPosition;
            pos.x = 0;
            tr.localPosition = pos;
        }

        // ドットに対して非表示
        if (DotsParent)
        {
            DotsParent.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        PageDotOn = AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_0");
        PageDotOff = AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_1");

        // 改行スペースの値をそれぞれ変更する。日本語の場合とそれ以外で異なるため。
        bool is_japan = SavedataManager.GetSavedataManager().GetLanguageSetting() == 2;
        foreach(Text tx in LineSpaceChangeText)
        {
            if (is_japan)
            {
                tx.lineSpacing = 1.0f;
            }
            else
            {
                tx.lineSpacing = 0.5f;
            }
        }
    }

    private void Start()
    {
        RemoveFooterDescription();
    }

    /// <summary>
    /// Input for this page arrives here, and it only handles page turning.
    /// </summary>
    public override void UpdateWithInput(InputManager input_manager)
    {
        ChangePageWithInput(input_manager);
    }

    /// <summary>
    /// 左右キーでページ切り替え
    /// </summary>
    /// <param name="input_manager"></param>
    void ChangePageWithInput(InputManager input_manager)
    {
        // 左キー
        if (input_manager.GetKeyDown(InputManager.Key.Left))
        {
            // At page 0 the decrement gives -1, which is reset to 0 with no sound and no slide.
            // The right-key branch clamps the same way at the last page. Example: with 3 pages and
            // page 2 shown, Right gives 3, which is clamped back to 2.
            PageNumber--;
            if (PageNumber < 0)
            {
                PageNumber = 0;
            }
            else
            {
                // 効果音を再生
                SoundManager.GetSoundManager().PlaySe(SeName.HowtoScroll);
                // PageNumber already holds the new page, so ChangePagePrev treats PageNumber + 1
                // as the page that is leaving.
                ChangePagePrev();
            }
        }
        // 右キー
        if (input_manager.GetKeyDown(InputManager.Key.Right))
        {
            PageNumber++;
            if (PageNumber >= PagesParent.transform.childCount)
            {
                PageNumber = PagesParent.transform.childCount - 1;
            }
            else
            {
                // 効果音を再生
                SoundManager.GetSoundManager().PlaySe(SeName.HowtoScroll);
                ChangePageNext();
            }
        }

    }

    /// <summary>
    /// ページの切り替え、実質はページの位置とドットの色をアクティブにするだけ。
    /// ページ移動のTween前に使用。ページの初期化に使用。どちらも移動はさせない。
    /// </summary>
    void ChangePage()
    {
        // Only the current page stays active; all others are hidden and their dots set to the off
        // sprite, with no tween.
        for (int i = 0; i < PagesParent.transform.childCount; i++)
        {
            Transform tr = PagesParent.transform.Find("page_" + i);
            tr.gameObject.SetActive(i == PageNumber);

            Transform dot = DotsParent.transform.Find("Dot_" + i);
            dot.GetComponent<SpriteRenderer>().sprite = (i == PageNumber) ? PageDotOn : PageDotOff;
        }

        TabDialog.ChangeArrow((PageNumber == 0), (PageNumber == PagesParent.transform.childCount - 1));
    }

    /// <summary>
    /// ページを移行する際、前のページに移行する場合はこちらを使用。
    /// </summary>
    void ChangePagePrev()
    {

        Tween FadeInTween = null;
        Tween FadeOutTween = null;

        // Kill is called on the slide-out stored by the previous turn, and the field is cleared
        // before this turn records its own.
        NowFadeOutTween.Kill();
        NowFadeOutTween = null;

        for (int i = 0; i < PagesParent.transform.childCount; i++)
        {
            Transform tr = PagesParent.transform.Find("page_" + i);

            // 現在のページの右隣にあるページの場合は、右に移動させる。
            if (i == PageNumber + 1)
            {
                Image ima = tr.transform.Find("Fade").GetComponent<Image>();
                // The completion callback below only hides the page and moves it back if this
                // field still names it, so an older callback does nothing once a newer turn has
                // recorded another page.
                NowfadeOutTarget = tr.gameObject;
                // 赤色の枠線(フェード部分)は透明状態にしておく
                ima.color = new Color(1, 1, 1, 0);
                // 移動中は赤色の枠部分をフェードインさせる
                Sequence sq2 = DOTween.Sequence();

                // Slides the leaving page from x 0 to 1290 in 0.5 seconds while its Fade overlay
                // goes from clear to opaque over 0.3 seconds. If the page is still the recorded
                // target, it is then hidden and shifted by -1290, ending back at x 0 for its next
                // entry.
                FadeOutTween = tr.transform.DOLocalMoveX(1290, PageMoveTime).OnComplete(() =>
                {
                    Debug.Log("comp fadeout " + tr.gameObject.name);
                    // Note: OnComplateが呼ばれるタイミングの方が早い時がある？ exp.: タブquickChange実行時
                    // 移動が完全に終わったらオブジェクトを非表示にしておく
                    if (NowfadeOutTarget.name == tr.gameObject.name)
                    {
                        tr.gameObject.SetActive(false);
                        // もし間に合っていれば
                        tr.transform.localPosition += new Vector3(-1290, 0, 0);
                    }
                });
                sq2.Append(FadeOutTween);
                sq2.Join(ima.DOFade(1, PageMoveTime * 0.6f));

            }

            // 現在のページの場合は、0まで移動させる。
            if (i == PageNumber)
            {

                // ページに移行させる際に移行中だとしても上書きして現在の移動から新しい移動を行う。
                if (NowFadeInTween != null)
                {
                    Debug.Log("target = " + NowFadeInTarget.name + " is Stoped");
                    // The page that was still sliding in is hidden and Kill is called on its
                    // tween, so only the new page is shown entering.
                    NowFadeInTarget.SetActive(false);
                    NowFadeInTween.Kill();
                    NowFadeInTween = null;
                }
                    
                            

                // The offset added below is relative: a settled page at x 0 starts at -1290 and
                // slides to 0 over 0.5 seconds. Its opaque Fade overlay waits 0.2 seconds and then
                // clears over 0.3 seconds, so both finish together.
                Image ima = tr.transform.Find("Fade").GetComponent<Image>();
                Sequence sq = DOTween.Sequence();
                // 左隣にあるページやオブジェクトの大きさを考慮して、出現位置を設定
                tr.transform.localPosition += new Vector3(-1290, 0, 0);
                // 出現させる(大きさ計算よりも前に行いたいために、位置設定よりも後にしている)
                ima.color = new Color(1, 1, 1, 1);
                tr.gameObject.SetActive(true);

                FadeInTween = tr.transform.DOLocalMoveX(0, PageMoveTime);
                NowFadeInTarget = tr.gameObject;
                // When the sequence completes it clears the fade-in fields, so a later turn finds
                // nothing to hide or stop.
                sq.Append(FadeInTween).OnComplete(() => {
                    NowFadeInTween = null;
                    NowFadeInTarget = null;
                });
                sq.Join(ima.DOFade(0, PageMoveTime * 0.6f).SetDelay(PageMoveTime * 0.4f));
            }

            // ページ下部のドットを更新
            Transform dot = DotsParent.transform.Find("Dot_" + i);
            dot.GetComponent<SpriteRenderer>().sprite = (i == PageNumber) ? PageDotOn : PageDotOff;
        }

        // Stored after the loop so that the next turn can find these tweens.
        NowFadeInTween = FadeInTween;
        NowFadeOutTween = FadeOutTween;
        TabDialog.ChangeArrow((PageNumber == 0), (PageNumber == PagesParent.transform.childCount - 1));
    }

    /// <summary>
    /// ページを移行する際、右のページに移行するときにこちらを使用する。
    /// </summary>
    void ChangePageNext()
    {
        Tween FadeInTween = null;
        Tween FadeOutTween = null;
        for (int i = 0; i < PagesParent.transform.childCount; i++)
        {
            Transform tr = PagesParent.transform.Find("page_" + i);
            // Mirror of ChangePagePrev: the page at PageNumber - 1 leaves toward x -1290 and is
            // shifted back by +1290 when done, and the new page enters from +1290.
            if (i == PageNumber - 1)
            {
                Image ima = tr.transform.Find("Fade").GetComponent<Image>();
                // 現在が左に移動させるページの場合は、記録しておき、(早期のOnCompleteのため)
                NowfadeOutTarget = tr.gameObject;
                // 赤色の枠線(フェード部分)は透明状態にしておく
                ima.color = new Color(1, 1, 1, 0);
                // 移動中は赤色の枠部分をフェードインさせる
                Sequence sq2 = DOTween.Sequence();

                FadeOutTween = tr.transform.DOLocalMoveX(-1290, PageMoveTime).OnComplete(() => {
                    Debug.Log("comp fadeout " + tr.gameObject.name);
                    // Note: OnComplateが呼ばれるタイミングの方が早い時がある？ exp.: タブquickChange実行時
                    // 移動が完全に終わったらオブジェクトを非表示にしておく
                    if (NowfadeOutTarget.name == tr.gameObject.name)
                    {
                        tr.gameObject.SetActive(false);
                        // もし間に合っていれば
                        tr.transform.localPosition += new Vector3(1290, 0, 0);
                    }
                });
                sq2.Append(FadeOutTween);
                sq2.Join(ima.DOFade(1, PageMoveTime * 0.6f));
            }

            
            // 現在表示すべき(遷移先)ページの場合は、0まで移動させる。
            if(i == PageNumber)
            {
                // ページに移行させる際に移行中だとしても上書きして現在の移動から新しい移動を行う。
                if (NowFadeInTween != null)
                {
                    Debug.Log("target = " + NowFadeInTarget.name + " is Stoped");
                    NowFadeInTarget.SetActive(false);
                    NowFadeInTween.Kill();
                    NowFadeInTween = null;
                }
                    
                Image ima = tr.transform.Find("Fade").GetComponent<Image>();
                Sequence sq = DOTween.Sequence();
                // 右隣にあるページやオブジェクトの大きさを考慮して、出現位置を設定
                tr.transform.localPosition += new Vector3(1290, 0, 0);
                // 出現させる(大きさ計算よりも前に行いたいために、位置設定よりも後にしている)
                ima.color = new Color(1, 1, 1, 1);
                tr.gameObject.SetActive(true);

                FadeInTween = tr.transform.DOLocalMoveX(0, PageMoveTime);
                NowFadeInTarget = tr.gameObject;
                sq.Append(FadeInTween).OnComplete(() => {
                    NowFadeInTween = null;
                    NowFadeInTarget = null;
                });
                sq.Join(ima.DOFade(0, PageMoveTime * 0.6f).SetDelay(PageMoveTime * 0.4f));

            }

            // Dots are set in the same pass, so they already show the new page while the slide is
            // still running.
            Transform dot = DotsParent.transform.Find("Dot_" + i);
            dot.GetComponent<SpriteRenderer>().sprite = (i == PageNumber) ? PageDotOn : PageDotOff;
        }

        NowFadeInTween = FadeInTween;
        NowFadeOutTween = FadeOutTween;

        TabDialog.ChangeArrow((PageNumber == 0), (PageNumber == PagesParent.transform.childCount - 1));
    }

    // この画面ではフッターをFigma上では非表示なため、DescriptionFooterBtnの値をkillする。
    void RemoveFooterDescription()
    {
        // Created on first use and kept in the field for later calls.
        if(FooterController == null)
        {
            FooterController = new FooterCanvasController();
        }

        FooterController.ChangeDescription("");
    }
}
