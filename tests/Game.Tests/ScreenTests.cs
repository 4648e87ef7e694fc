/*
 * Drives each screen through TestGame: Boot loads a scene (optionally with a prepared save
 * folder), Run feeds key names and "wait N" commands, and the asserts then look up GameObjects by
 * name or path, read their Text or sprite names, or read SavedataManager. Checks that something
 * persists boot a second time from the folder that Boot or BootWithSave returned, then read the
 * save. The TitleScene statics are process-wide, so they are reset both before and after each
 * test. The "Game" collection keeps these tests from running in parallel with the other tests that
 * share that static state.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The screen jobs, each driven through the player's scene setups and keys.
    /// </summary>
    [Collection("Game")]
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// Resetting here means each test sees the title as a newly started game would, whatever an
        /// earlier test left behind.
        /// </summary>
        public ScreenTests()
        {
            FreshTitleStatics();
        }

        public void Dispose()
        {
            // Resetting again on the way out keeps later tests in the collection from inheriting
            // this test's title cursor or entry flags.
            FreshTitleStatics();
        }

        // The title keeps its menu entry and entry flags in statics, which a new game process starts clean.
        static void FreshTitleStatics()
        {
            // The cursor field is non-public, so it is set by reflection. Index 0 is the first
            // menu entry, which TitleMenuOpensTheChosenEntry counts its DownArrow presses from.
            typeof(TitleScene).GetField("MenuCursorNum", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            TitleScene.FromSplash = true;
            TitleScene.WithLevelSelect = false;
        }

        static SavedataManager Save
        {
            // Not cached in a field. Each use calls GetSavedataManager again, so reads after a
            // second Boot go to whatever that call returns at that point.
            get { return SavedataManager.GetSavedataManager(); }
        }

        static string TextOf(string path)
        {
            // GameObject.Find returns null for a missing or inactive object, so a bad path fails
            // the test with an exception rather than an assertion message.
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        static void Press(string key, int times)
        {
            for (int i = 0; i < times; i++)
            {
                // A wait follows every key so one press settles before the next. For example,
                // Press("DownArrow", 2) runs DownArrow, wait 20, DownArrow, wait 20.
                TestGame.Run(key, "wait 20");
            }
        }

        /// <summary>The logo intro reaches the title by itself, and sooner when keys cut the holds.</summary>
        [Theory]
        [InlineData("wait 400")]
        [InlineData("wait 30", "Z", "wait 160", "Z", "wait 30")]
        public void LogoFadesToTheTitle(params string[] commands)
        {
            TestGame.Boot("Logo");
            // The first case only waits (400 in total). The second waits 220 in total with two Z
            // presses, so it shows that keys shorten the holds.
            TestGame.Run(commands);
            Assert.NotNull(GameObject.Find("TitleCanvas"));
            TestGame.Log();
        }

        /// <summary>A key late in a logo's hold fades that logo out before the next logo, or the title, comes.</summary>
        [Fact]
        public void LogoKeyLateInAHoldWaitsForTheFadeOut()
        {
            TestGame.Boot("Logo");
            Image first = GameObject.Find("logo_0").GetComponent<Image>();
            Image second = GameObject.Find("logo_1").GetComponent<Image>();
            TestGame.Run("wait 160", "Z", "wait 12");
            // Twelve after the key, the first logo is still partly visible: it is fading out, not
            // cut off.
            Assert.True(first.color.a > 0f);
            // The second logo has not started while the first one fades.
            Assert.Equal(0f, second.color.a);
            TestGame.Run("wait 168", "Z", "wait 12");
            Assert.True(second.color.a > 0f);
            // Even after the last logo's key, the title is not there yet: the fade-out comes
            // first.
            Assert.Null(GameObject.Find("TitleCanvas"));
            TestGame.Run("wait 20");
            Assert.NotNull(GameObject.Find("TitleCanvas"));
            TestGame.Log();
        }

        /// <summary>Each title menu entry opens its screen.</summary>
        [Theory]
        [InlineData(0, "SelectLevelCanvas")]
        [InlineData(1, "HowToPlayScene")]
        [InlineData(2, "OptionScene")]
        public void TitleMenuOpensTheChosenEntry(int downs, string shown)
        {
            TestGame.Boot("Title");
            // The title gets a wait of 100 before any key, so the menu is ready to take input.
            TestGame.Run("wait 100");
            Press("DownArrow", downs);
            TestGame.Run("Return", "wait 30");
            Assert.NotNull(GameObject.Find(shown));
            TestGame.Log();
        }

        /// <summary>A pending theme unlock is announced before the stage select, and only once.</summary>
        [Fact]
        public void ThemeUnlockNoticeComesOnceBeforeTheStageSelect()
        {
            // Theme 2 is flagged as pending release in the seeded save. The returned folder is
            // used again below to boot the same save a second time.
            string folder = TestGame.BootWithSave("Title", save => save.SetThemeReleaseFlag(2));
            TestGame.Run("wait 100", "Return", "wait 70");
            // The expected text is fetched through TextManager in the system language, so this
            // holds on a machine in any supported language.
            Assert.Equal(TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Option, "theme_2"), TextOf("ThemeDialog/ThemeImage/Text"));
            TestGame.Run("Return", "wait 120");
            Assert.Null(GameObject.Find("ThemeDialog"));
            Assert.NotNull(GameObject.Find("SelectLevelCanvas"));

            TestGame.Boot("Title", folder);
            // Only a wait of 30 is needed here, against 70 above, because no notice stands between
            // the title and the stage select.
            TestGame.Run("wait 100", "Return", "wait 30");
            Assert.Null(GameObject.Find("ThemeDialog"));
            Assert.NotNull(GameObject.Find("SelectLevelCanvas"));
            // The notice is not shown a second time, yet the released theme count read back is 2.
            Assert.Equal(2, Save.GetReleasedThemeNum());
            TestGame.Log();
        }

        /// <summary>The stage select pages with number keys and arrows, shows a stage's records and medal, and goes back keeping the stage.</summary>
        [Fact]
        public void StageSelectShowsRecordsOverPagesAndGoesBack()
        {
            // Only stage 12 is seeded: cleared, with a best time of 754.6 and a best score of 880.
            string folder = TestGame.BootWithSave("Title", save =>
            {
                save.SetClearFlag(true, 12);
                save.SetBestClearTimeIfNeed(754.6f, 12);
                save.SetBestScoreIfNeed(880, 12);
            });
            TestGame.Run("wait 100", "Return", "wait 60", "Alpha2", "wait 40", "DownArrow", "wait 20");
            Assert.Equal("Normal", TextOf("SelectLevelCanvas/LeftTitleText"));
            // 754.6 seconds is shown as 12 minutes 34 seconds; the fraction is dropped.
            Assert.Equal("12:34", TextOf("SelectLevelCanvas/BestTimeText"));
            Assert.Equal("880", TextOf("SelectLevelCanvas/HighScoreText"));
            Assert.NotNull(GameObject.Find("stage_1/Medal"));
            Assert.Null(GameObject.Find("stage_2/Medal"));

            TestGame.Run("RightArrow", "wait 20", "RightArrow", "wait 60");
            Assert.Equal("No.11", TextOf("stage_0/Text"));
            // A stage with no clear time shows dashes instead of a time.
            Assert.Equal("-- : --", TextOf("SelectLevelCanvas/BestTimeText"));
            Assert.Null(GameObject.Find("stage_1/Medal"));

            TestGame.Run("X", "wait 20");
            Assert.NotNull(GameObject.Find("TitleCanvas"));
            TestGame.Boot("Title", folder);
            // Backing out with X stores the stage under the cursor, and a fresh boot reads 22
            // back.
            Assert.Equal(22, Save.GetLastSelectStage());
            TestGame.Log();
        }

        /// <summary>Starting a stage goes through the tutorial until it has been finished once.</summary>
        [Theory]
        [InlineData(false, "TutorialScene")]
        [InlineData(true, "CardManager")]
        public void StartingAStageGoesThroughTheTutorialTheFirstTime(bool tutorialDone, string shown)
        {
            TestGame.BootWithSave("Title", save => save.SetFinishTutorial(tutorialDone));
            // Alpha4 and then Return start a stage; the save records 31 as the stage chosen.
            TestGame.Run("wait 100", "Return", "wait 60", "Alpha4", "wait 40", "Return", "wait 100");
            Assert.NotNull(GameObject.Find(shown));
            Assert.Equal(31, Save.GetLastSelectStage());
            TestGame.Log();
        }

        /// <summary>The tutorial's first dialog shows the how-to pages (yes) or skips them (no), then the game starts.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TutorialLeadsToGamePlay(bool seeHowTo)
        {
            TestGame.Boot("Tutorial");
            if (seeHowTo)
            {
                // Z answers yes on the first dialog and opens the how-to pages. RightArrow turns
                // the rules to page_1, and Tab below switches to the controls tab.
                TestGame.Run("wait 10", "Z", "wait 30", "RightArrow", "wait 40");
                Assert.NotNull(GameObject.Find("RulePage/PagesParent/page_1"));
                TestGame.Run("Tab", "wait 10");
                Assert.NotNull(GameObject.Find("ControllPage/PagesParent/page_0"));
                TestGame.Run("Z", "wait 80");
            }
            else
            {
                // X answers no and skips straight to the game.
                TestGame.Run("wait 10", "X", "wait 80");
            }
            Assert.NotNull(GameObject.Find("CardManager"));
            // Both answers end with the tutorial marked finished in the save.
            Assert.True(Save.GetFinishTutorial());
            TestGame.Log();
        }

        /// <summary>Each pause menu entry does its job; restart and back to title ask first.</summary>
        [Theory]
        [InlineData(0, "GameDisplay", "PauseMenu", false)]
        [InlineData(1, "MiniOption/GamePage", "PauseMenu/MenuText", false)]
        [InlineData(2, "HowToPlay/TabDialog", "PauseMenu/MenuText", false)]
        [InlineData(3, "PauseMenu/MenuText", "ConfirmationDialog", false, "Z")]
        [InlineData(3, "CardManager", "PauseMenu", true, "UpArrow", "Z")]
        [InlineData(4, "TitleCanvas", "CardManager", true, "UpArrow", "Z")]
        public void PauseMenuEntriesDoTheirJob(int downs, string shown, string hidden, bool reloaded, params string[] confirm)
        {
            TestGame.Boot("GamePlay");
            TestGame.Run("wait 200", "Escape", "wait 20");
            // The board object is taken before any entry runs. If the scene is reloaded, this
            // object is destroyed and Unity's == null reports true, which is how "reloaded" is
            // checked.
            GameObject board = GameObject.Find("CardManager");
            Press("DownArrow", downs);
            TestGame.Run("Z", "wait 40");
            // The extra keys answer the confirmation dialog. Z alone takes its default, which
            // leaves restart unconfirmed and returns to the menu; UpArrow then Z confirms.
            foreach (string key in confirm)
            {
                TestGame.Run(key, "wait 20");
            }
            TestGame.Run("wait 100");
            Assert.NotNull(GameObject.Find(shown));
            Assert.Null(GameObject.Find(hidden));
            // Only the confirmed restart and the confirmed return to the title replace the board.
            Assert.Equal(reloaded, board == null);
            TestGame.Log();
        }

        /// <summary>Decide during a cursor move runs that entry once, even with a direction pressed during the blink; the options open with their tab lit.</summary>
        [Fact]
        public void PauseMenuDecideDuringAMoveRunsThatEntry()
        {
            TestGame.Boot("GamePlay");
            // Z comes a wait of 2 after DownArrow, while the cursor is still moving, and a second
            // DownArrow is pressed while the entry blinks. The options must open, and the how-to
            // must not.
            TestGame.Run("wait 200", "Escape", "wait 20", "DownArrow", "wait 2", "Z", "wait 8", "DownArrow", "wait 60");
            Assert.NotNull(GameObject.Find("MiniOption/GamePage"));
            Assert.Null(GameObject.Find("HowToPlay/TabDialog"));
            // The lit tab is identified by its sprite name.
            Assert.Equal("option/ui_option_bar_1", GameObject.Find("MiniOption/GameTab").GetComponent<SpriteRenderer>().sprite.name);
            TestGame.Log();
        }

        /// <summary>Every option of both tabs is saved and read back after the game is started again.</summary>
        [Fact]
        public void OptionsAreKeptForTheNextStart()
        {
            // Boot returns the save folder too, which is reused below to boot the same save again.
            string folder = TestGame.Boot("Option");
            // Tab goes to the other options tab before the first changes, and the second Tab below
            // comes back for the rest. The key sequence must stay in step with the values asserted
            // after the reboot.
            TestGame.Run("wait 5", "Tab", "wait 10");
            Press("RightArrow", 1);
            Press("Z", 1);
            Press("DownArrow", 1);
            Press("LeftArrow", 1);
            TestGame.Run("Tab", "wait 10");
            Press("RightArrow", 1);
            Press("DownArrow", 1);
            Press("Z", 1);
            Press("DownArrow", 1);
            Press("Z", 1);
            Press("DownArrow", 1);
            Press("RightArrow", 1);
            Press("DownArrow", 1);
            Press("LeftArrow", 1);
            Press("DownArrow", 1);
            Press("RightArrow", 1);
            TestGame.Run("X", "wait 10");
            Assert.NotNull(GameObject.Find("TitleCanvas"));

            TestGame.Boot("Title", folder);
            SavedataManager save = Save;
            // These values are only read after a reboot from the same folder, so they prove what
            // was saved, not just what was on screen.
            Assert.Equal(3, save.GetCursorSpeed());
            Assert.True(save.GetMovableColumn());
            Assert.False(save.GetShowHint());
            Assert.True(save.GetKeyBind());
            Assert.Equal(2, save.GetBGMVolume());
            Assert.Equal(4, save.GetSEVolume());
            Assert.Equal(1, save.GetTheme());
            Assert.Equal((int)Language.Japanese, save.GetLanguageSetting());
            TestGame.Log();
        }

        /// <summary>How to play shows its page dots from the start, turns pages within each tab, switches tabs both ways, and goes back to the title.</summary>
        [Fact]
        public void HowToPlayTurnsPagesOnBothTabs()
        {
            TestGame.Boot("HowToPlay");
            TestGame.Run("wait 5");
            // The page dot must already carry its sprite before any page turn.
            Assert.Equal("howto/ui_tutorial_icon_0", GameObject.Find("RulePage/DotsParent/Dot_0").GetComponent<SpriteRenderer>().sprite.name);
            // Right, Right, Left ends on page_1. Find skips inactive objects, so the null for
            // page_2 means it is no longer shown.
            TestGame.Run("RightArrow", "wait 40", "RightArrow", "wait 40", "LeftArrow", "wait 40");
            Assert.NotNull(GameObject.Find("RulePage/PagesParent/page_1"));
            Assert.Null(GameObject.Find("RulePage/PagesParent/page_2"));

            TestGame.Run("Tab", "wait 10", "RightArrow", "wait 40", "RightArrow", "wait 40", "RightArrow", "wait 40");
            Assert.NotNull(GameObject.Find("ControllPage/PagesParent/page_2"));
            // On the last controls page (page_2) the right arrow is hidden.
            Assert.Null(GameObject.Find("ArrowRight"));

            // Joystick button 4 switches back to the rules tab, which opens at page_0.
            TestGame.Run("joystick button 4", "wait 10");
            Assert.NotNull(GameObject.Find("RulePage/PagesParent/page_0"));
            TestGame.Run("X", "wait 5");
            Assert.NotNull(GameObject.Find("TitleCanvas"));
            TestGame.Log();
        }

        /// <summary>The LoadSceneTest tool scene loads a scene per button.</summary>
        [Theory]
        [InlineData("Z", "CardManager")]
        [InlineData("X", "OptionScene")]
        [InlineData("C", "TitleCanvas")]
        [InlineData("joystick button 3", "HowToPlayScene")]
        public void LoadSceneTestSwitchesSceneByKey(string key, string shown)
        {
            TestGame.Boot("LoadSceneTest");
            // Each key is tested on a separate boot, since one key leaves the tool scene.
            TestGame.Run("wait 5", key, "wait 5");
            Assert.NotNull(GameObject.Find(shown));
            TestGame.Log();
        }
    }
}
