// Part of the stand-in for Unity's player: scene setup of Tutorial (first-run dialog, how-to guide, deck hand-off).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    static partial class Scenes
    {
        internal static void Tutorial()
        {
            var footer = Footer();
            var layout = footer.transform.Find("LayoutObject").gameObject.AddComponent<HorizontalLayoutGroup>();
            var bottom = Make("BottomCanvas").AddComponent<CanvasGroup>();
            bottom.alpha = 0;
            var how = HowTo<HowToPlayForTutorial>();
            Set(how, "layoutGroup", layout);

            var scene = Make("TutorialScene").AddComponent<TutorialScene>();
            Set(scene, "BackGround", Make("BackGround").AddComponent<SpriteRenderer>());
            Set(scene, "ConfirmationDialog", Dialog());
            Set(scene, "howToPlay", how);
            Set(scene, "howToObject", how.gameObject);
            Set(scene, "BottomCanvas", bottom);
            Set(scene, "FooterCanvas", footer);
        }

        // A yes/no dialog (inactive): the menu parent holds only menu_0 (yes) and menu_1 (no); the cursor sits beside it.
        internal static ConfirmationDialog Dialog()
        {
            var go = Make("ConfirmationDialog", null, false);
            var (menu, cursor) = Menu(go, 2, -70);
            cursor.transform.localPosition = new Vector3(0, -140, 0);  // on menu_1 (no), the default
            var dialog = go.AddComponent<ConfirmationDialog>();
            Set(dialog, "TitleText", Make("TitleText", go).AddComponent<Text>());
            Set(dialog, "Description", Make("Description", go).AddComponent<Text>());
            Set(dialog, "MenuTextParent", menu);
            Set(dialog, "MenuCursor", cursor);
            return dialog;
        }

        // The how-to guide (inactive) as Tutorial and the pause menu show it: T on it, a tab frame with
        // arrows, the rule tab (4 pages) and the controls tab (3 pages, shown by the frame) whose
        // pictures follow the input device (pad, arrow keys or WASD).
        internal static T HowTo<T>() where T : HowToPlayScene
        {
            var how = Make("HowToPlay", null, false);
            var tabs = TabFrame(how);
            var frame = tabs.gameObject;
            var scene = how.AddComponent<T>();
            Set(scene, "TabDialog", tabs);
            GameObject[] controls = new GameObject[4];  // pages; the controls tab's pages are made last
            foreach (string name in new[] { "Rule", "Controll" })
            {
                Set(scene, name + "Tab", Make(name + "Tab", frame).AddComponent<SpriteRenderer>());
                var page = Make(name + "Page", frame, name == "Rule");
                var pages = Make("PagesParent", page);
                var dots = Make("DotsParent", page);
                for (int i = 0; i < (name == "Rule" ? 4 : 3); i++)
                {
                    controls[i] = Make("page_" + i, pages);
                    Make("Fade", controls[i]).AddComponent<Image>();
                    Make("Dot_" + i, dots).AddComponent<SpriteRenderer>();
                }
                var tab = page.AddComponent<HowToPlayTab>();
                Set(tab, "TabDialog", tabs);
                Set(tab, "PagesParent", pages);
                Set(tab, "DotsParent", dots);
                Set(scene, name + "Script", tab);
            }

            void Hands(MonoBehaviour changer)
            {
                changer.gameObject.AddComponent<Image>();
                foreach (string kind in new[] { "Pad", "ArrowHand", "WASDHand" })
                {
                    Set(changer, "image_" + kind, Resources.Load<Sprite>("howto/tutorial_controls_" + kind));
                }
            }
            var cards1 = Make("tutorial_controls_1", controls[0]).AddComponent<Animator>();
            Set(controls[0].AddComponent<ChangeTutorialControls1>(), "tutorial_controls_1_animator", cards1);
            var button1 = Make("tutorial_controls_1_btn", controls[0]);
            button1.AddComponent<Animator>();
            Hands(Make("Image", button1).AddComponent<AnimationImageChangerWASDSpace>());
            Hands(Make("Image", controls[1]).AddComponent<AnimationImageChanger>());
            var controls3 = controls[2].AddComponent<ChangeTutorialControls3>();
            var button3 = Make("tutorial_controls_3_btn", controls[2]).AddComponent<Animator>();
            var key3 = Make("tutorial_controls_3_key", controls[2]).AddComponent<Animator>();
            Set(controls3, "tutorial_controls_3_animator", Make("tutorial_controls_3", controls[2]).AddComponent<Animator>());
            Set(controls3, "tutorial_controls_3_btn", button3.gameObject);
            Set(controls3, "tutorial_controls_3_key", key3.gameObject);
            Set(controls3, "tutorial_controls_3_animator_key", key3);
            Set(controls3, "tutorial_controls_3_animator_button", button3);
            return scene;
        }
    }
}
