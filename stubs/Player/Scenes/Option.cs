// Part of the stand-in for Unity's player: scene setup of Option (game and display tabs).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    static partial class Scenes
    {
        internal static void Option()
        {
            Footer();
            var tabs = TabFrame();
            var frame = tabs.gameObject;
            var gameTab = Make("GameTab", frame).AddComponent<SpriteRenderer>();
            var displayTab = Make("DisplayTab", frame).AddComponent<SpriteRenderer>();

            var gameScript = GamePage(frame);

            // Display tab (shown by the tab frame): theme choice and language.
            var display = Make("DisplayPage", frame, false);
            var displayCursor = Make("MenuCursor", display).AddComponent<SpriteRenderer>();
            Make("CursorChild", displayCursor.gameObject).AddComponent<SpriteRenderer>();
            var themeParent = Make("ThemeParent", display);
            for (int i = 0; i < 4; i++)
            {
                var theme = Make("Theme" + i, themeParent);
                theme.AddComponent<Image>();
                Make("Text", theme).AddComponent<Text>();
            }
            var displayScript = display.AddComponent<OptionDisplayTab>();
            Set(displayScript, "MenuCursor", displayCursor);
            Set(displayScript, "ThemeParent", themeParent);
            Set(displayScript, "ThemeArrows", Make("ThemeArrows", display));
            Set(displayScript, "LanguageText", Make("LanguageText", display).AddComponent<Text>());

            var scene = Make("OptionScene").AddComponent<OptionScene>();
            Set(scene, "GameTab", gameTab);
            Set(scene, "DisPlayTab", displayTab);
            Set(scene, "GameScript", gameScript);
            Set(scene, "DisplayScript", displayScript);
            Set(scene, "TabDialog", tabs);
        }
        /// <summary>
        /// The game tab (rows cursor speed, movable column, hint, key layout, BGM, SE; gauges for
        /// 0..5), in Option and in GamePlay's mini options.
        /// </summary>
        internal static OptionGameTab GamePage(GameObject parent)
        {
            var page = Make("GamePage", parent);
            var cursor = Make("MenuCursor", page).AddComponent<SpriteRenderer>();
            cursor.color = new Color(1, 1, 1, 180 / 255f);
            MySlider Gauge(string name)
            {
                var gauge = Make(name, page);
                var slider = gauge.AddComponent<MySlider>();
                slider._MaxValue = 6;
                Set(slider, "BackGround", Make("BackGround", gauge).AddComponent<Image>());
                var fill = Make("Fill", gauge).AddComponent<Image>();
                fill.rectTransform.sizeDelta = new Vector2(400, 0);
                Set(slider, "Fill", fill);
                Set(slider, "Icon", Make("Icon", gauge).AddComponent<Image>());
                Set(slider, "DotParents", Make("DotParents", gauge));
                return slider;
            }
            // The gauges exist before the tab script sets their values.
            var cursorSpeed = Gauge("CursorSpeedGauge");
            var movableColumn = Make("MovableColumn", page).AddComponent<Text>();
            var showHint = Make("ShowHint", page).AddComponent<Text>();
            var keyBind = Make("KeyBind", page).AddComponent<Text>();
            var bgm = Gauge("BGMGauge");
            var se = Gauge("SEGauge");
            var script = page.AddComponent<OptionGameTab>();
            Set(script, "MenuCursor", cursor);
            Set(script, "CursorSpeedGauge", cursorSpeed);
            Set(script, "MovableColumn", movableColumn);
            Set(script, "ShowHint", showHint);
            Set(script, "KeyBind", keyBind);
            Set(script, "BGMGauge", bgm);
            Set(script, "SEGauge", se);
            return script;
        }
    }
}
