// Part of the stand-in for Unity's player: scene setup of Title (title menu, stage select, theme notice).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    static partial class Scenes
    {
        internal static void Title()
        {
            Footer();
            var menuCursor = Make("MenuCursor").AddComponent<SpriteRenderer>();

            // TitleScene sits on the title canvas: its OnEnable runs again when the stage select closes.
            var titleCanvas = Make("TitleCanvas");
            var titleCanvasCanvas = titleCanvas.AddComponent<Canvas>();
            // A menu entry whose TextSetter gives it the text of its key.
            Text Entry(string name, string key)
            {
                var text = Make(name, titleCanvas).AddComponent<Text>();
                var setter = text.gameObject.AddComponent<TextSetter>();
                Set(setter, "Scene", TextManager.Scene.Title);
                Set(setter, "key", key);
                return text;
            }
            var startGame = Entry("StartGame", "menu_start");
            var howToPlay = Entry("HowToPlay", "menu_howto");
            var option = Entry("Option", "menu_option");
            var titleParent = Make("TitleParent", titleCanvas);

            var clearNumParent = Make("ClearNumParent");
            var clearNum = Make("ClearNum", clearNumParent).AddComponent<Text>();

            var themeDialog = Make("ThemeDialog", null, false);
            themeDialog.AddComponent<CanvasGroup>().alpha = 0;
            Make("Image", Make("Bottun", themeDialog)).AddComponent<Image>();
            var themeImage = Make("ThemeImage", themeDialog);
            themeImage.AddComponent<Image>();
            Make("Text", themeImage).AddComponent<Text>();

            var select = Make("SelectLevelCanvas", null, false);
            var selectCanvas = select.AddComponent<Canvas>();
            select.AddComponent<CanvasGroup>();
            var dialog = select.AddComponent<SelectStageDialog>();
            Set(dialog, "MenuCursor", Make("MenuCursor", select).AddComponent<Image>());
            Set(dialog, "TitleCanvas", titleCanvasCanvas);
            Set(dialog, "SelectStageCanvas", selectCanvas);
            Set(dialog, "ClearNum", clearNum);
            Set(dialog, "ClearNumParent", clearNumParent);
            foreach (string name in new[] { "LeftTitleText", "SuitDescriptionText", "BestTimeText", "HighScoreText" })
            {
                Set(dialog, name, Make(name, select).AddComponent<Text>());
            }
            for (int i = 1; i <= 6; i++)
            {
                Set(dialog, "LeftStar_" + i, Make("LeftStar_" + i, select));
            }
            Set(dialog, "LeftTrophy", Make("LeftTrophy", select));
            var rightPage = Make("RightPageParent", select);
            for (int i = 0; i < 10; i++)
            {
                var stage = Make("stage_" + i, rightPage);
                stage.AddComponent<Image>();
                Make("Text", stage).AddComponent<Text>();
                Make("Medal", stage);
            }
            Set(dialog, "RightPageParent", rightPage);
            // The fade covers over the left and right halves start clear; page turns fade them in and out.
            foreach (string name in new[] { "LeftFade", "RightFade" })
            {
                var fade = Make(name, select).AddComponent<Image>();
                fade.color = new Color(1, 1, 1, 0);
                Set(dialog, name, fade);
            }
            Set(dialog, "PageDotParent", Make("PageDotParent", select));

            var scene = titleCanvas.AddComponent<TitleScene>();
            Set(scene, "StartGame", startGame);
            Set(scene, "HowToPlay", howToPlay);
            Set(scene, "Option", option);
            Set(scene, "MenuCursor", menuCursor);
            Set(scene, "TitleCanvas", titleCanvasCanvas);
            Set(scene, "SelectLevelCanvas", selectCanvas);
            Set(scene, "ThemeDialog", themeDialog);
            Set(scene, "ClearNumParent", clearNumParent);
            Set(scene, "TitleParent", titleParent);
        }
    }
}
