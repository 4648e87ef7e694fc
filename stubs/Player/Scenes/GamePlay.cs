// Part of the stand-in for Unity's player: scene setup of GamePlay (board, cursor, pause menu, clear screen).
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Player
{
    static partial class Scenes
    {
        internal static void GamePlay()
        {
            // The footer is only shown with the pause menu; the blur likewise.
            var footer = Footer();
            footer.GetComponent<Canvas>().enabled = false;
            var blur = Make("Main Camera").AddComponent<BlurOptimized>();
            blur.enabled = false;

            var displayObject = Make("GameDisplay");
            var display = displayObject.AddComponent<GameDisplay>();
            Set(display, "scoreText", Make("Score", displayObject).AddComponent<Text>());
            Set(display, "minuteText", Make("Minute", displayObject).AddComponent<Text>());
            Set(display, "secondText", Make("Second", displayObject).AddComponent<Text>());

            // Buttons under the board: undo, deal and (when the hint option is on) hint, greyed when unusable.
            var bottom = Make("BottomCanvas");
            var undo = Make("Undo", bottom).AddComponent<Image>();
            var deal = Make("Deal", bottom).AddComponent<Image>();
            var hint = Make("Hint", bottom);

            // Mini options (the game tab of Option, alone in its frame) for the pause menu.
            var mini = Make("MiniOption", null, false);
            var tabs = mini.AddComponent<TabDialogFrame>();
            tabs.canTabChange = false;
            Make("btn_l", mini).AddComponent<SpriteRenderer>();
            Make("btn_r", mini).AddComponent<SpriteRenderer>();
            var gameTab = Make("GameTab", mini).AddComponent<SpriteRenderer>();
            var displayText = Make("DisplayText", mini).AddComponent<Text>();
            var options = GamePage(mini);

            // Pause menu (inactive): its children are hidden while a sub-screen is open, so the
            // dialog, mini options and how-to guide are kept outside it.
            var pauseObject = Make("PauseMenu", null, false);
            var (menu, menuCursor) = Menu(pauseObject, 5, 140);
            var pause = pauseObject.AddComponent<PauseMenu>();
            var how = HowTo<HowToPlayScene>();
            Set(pause, "MenuTextParent", menu);
            Set(pause, "MenuCursor", menuCursor);
            Set(pause, "Blur", blur);
            Set(pause, "MiniOption", mini);
            Set(pause, "TabDialog", tabs);
            Set(pause, "ConfirmationDialog", Dialog());
            Set(pause, "howToPlay", how);
            Set(pause, "howToObject", how.gameObject);
            Set(pause, "gameDisplay", display);

            // Clear screen: the canvas and the time and score lines (each with its new-record mark) start hidden.
            var clearObject = Make("ClearAnimation");
            var clear = clearObject.AddComponent<ClearAnimation>();
            var canvas = Make("AnimaCanvas", clearObject, false);
            Set(clear, "AnimaCanvas", canvas.AddComponent<Canvas>());
            foreach (string name in new[] { "Time", "Score" })
            {
                var line = Make(name + "Object", canvas, false);
                Make(name, line).AddComponent<Text>();
                Make("record", line, false).AddComponent<Image>();
                Set(clear, name + "Object", line.AddComponent<Text>());
            }

            // The cursor: the hand sprite is its first child; the held run's dummies follow it.
            var cursorObject = Make("Cursor");
            var hand = Make("CursorSprite", cursorObject);
            var handAnimation = hand.AddComponent<CursorAnimation>();
            Set(handAnimation, "ANIMATION_TIME", 0.2f);
            Set(handAnimation, "easing", DG.Tweening.Ease.OutExpo);
            var handSprite = hand.AddComponent<SpriteRenderer>();
            Set(handAnimation, "sprRenderer", handSprite);
            foreach (string pose in new[] { "point", "hold", "palm" })
            {
                Set(handAnimation, pose, Resources.Load<Sprite>("ingame/cursor_" + pose));
            }
            handSprite.sprite = Resources.Load<Sprite>("ingame/cursor_point");  // pointing at the card, as after MovePoint
            hand.transform.localPosition = new Vector3(0, -140, 0);
            var cursor = cursorObject.AddComponent<Cursor>();
            var manager = Make("CardManager").AddComponent<CardManager>();
            cursor.cardManager = manager;
            Set(cursor, "GameTab", gameTab);
            Set(cursor, "DisplayText", displayText);
            Set(cursor, "GameScript", options);
            Set(cursor, "TabDialog", tabs);
            Set(cursor, "pauseMenu", pause);
            Set(cursor, "Blur", blur);
            Set(cursor, "gameDisplay", display);
            Set(cursor, "UndoText", Make("Text", undo.gameObject).AddComponent<Text>());
            Set(cursor, "DealImage", deal);
            Set(cursor, "UndoImage", undo);
            Set(cursor, "HintText", Make("Text", hint).AddComponent<Text>());
            Set(cursor, "HintImage", Make("Image", hint).AddComponent<Image>());
            Set(cursor, "HintParent", hint);
            Set(cursor, "FooterCanvas", footer);

            Set(manager, "cursor", cursor);
            Set(manager, "gameDisplay", display);
            Set(manager, "clearAnimation", clear);
        }
    }
}
