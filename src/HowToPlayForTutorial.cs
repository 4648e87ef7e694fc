/*
 * Tutorial variant of the how-to-play screen. Enabling it sets the tab layout spacing and puts the
 * title scene's start label on the footer. Its own Update only passes input to the tab dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// チュートリアル用のタブスクリプト
/// </summary>
public class HowToPlayForTutorial : HowToPlayScene
{
    [SerializeField] HorizontalLayoutGroup layoutGroup;
    
    void OnEnable()
    {
        layoutGroup.spacing = 10;
        ChangeFooterBtnText();
    }

    // Update is called once per frame
    void Update()
    {
        TabDialog.UpdateWithInput(inputManager);
    }

    protected override void ChangeFooterBtnText()
    {
        FooterCanvasController fcc = new FooterCanvasController();
        fcc.ChangeBtnText("/",TextManager.GetText(LanguageManager.GetSystemLanguage(),TextManager.Scene.Title,"menu_start"));
    }
}
