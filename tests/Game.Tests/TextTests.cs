/*
 * Checks the game's text through the player and against the source. Two tests boot the game and
 * read screen dumps: the first-run language comes from the Steam language variable, or from the
 * system culture once the Steam object is destroyed, and the Options display page can change it
 * for later screens. A third test scans every source file for keys passed to TextManager and
 * asserts each has text in four languages. Environment and culture changes are undone in finally
 * blocks because every test shares one process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class TextTests
    {
        /// <summary>First run takes Steam's language; Options → Display changes it for its own labels and the next screens.</summary>
        [Fact]
        public void ScreensShowSteamLanguageUntilOptionsChangeIt()
        {
            // Keep the old value so the finally block can restore it. The variable is process-wide
            // and later boots would read it.
            string steam = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "schinese");
            try
            {
                TestGame.Boot("Title");
                // Holding UpArrow for 60 frames moves the cursor to the top entry, even if a menu
                // position was left over from an earlier boot.
                string title = TestGame.Run("wait 100", "hold UpArrow 60", "wait 20", "dump");
                Assert.Contains("StartGame (0, 0) \"开始游戏\"", title);
                Assert.Contains("Description (0, 0) \"选择关卡，开始游戏。\"", title);
                Assert.Contains("A_btn (0, 0) \"确定\"", title);

                // Two Downs and Return open Options from the title menu.
                string option = TestGame.Run("DownArrow", "wait 20", "DownArrow", "wait 20", "Return", "wait 60", "dump");
                Assert.Contains("Description (0, 0) \"调整光标的移动速度。\"", option);
                Assert.Contains("B_btn (0, 0) \"保存并返回\"", option);

                // Tab moves to the next options page, whose first row describes the card theme.
                Assert.Contains("Description (0, 0) \"选择卡牌的主题。\"", TestGame.Run("Tab", "wait 30", "dump"));
                string display = TestGame.Run("DownArrow", "wait 20", "dump");
                Assert.Contains("Description (0, 0) \"选择显示语言。\"", display);
                Assert.Contains("Text (0, 0) \"标准\"", display);
                Assert.Contains("Text (0, 0) \"通关10个关卡后解锁\"", display);

                // RightArrow changes the language on the display row. The Tab presses bring the
                // theme labels up again, and they must now be the Taiwanese text.
                display = TestGame.Run("RightArrow", "wait 30", "Tab", "wait 10", "Tab", "wait 30", "dump");
                Assert.Contains("Text (0, 0) \"" + TextManager.GetText((int)Language.Taiwanese, TextManager.Scene.Option, "theme_0") + "\"", display);

                // Back on the title, the labels are in the language chosen in Options, not the
                // Steam one.
                title = TestGame.Run("X", "wait 60", "dump");
                Assert.Contains("StartGame (0, 0) \"開始遊戲\"", title);
                Assert.Contains("Description (0, 0) \"變更遊戲設定。\"", title);

                string select = TestGame.Run("hold UpArrow 60", "wait 20", "Return", "wait 60", "dump");
                Assert.Contains("SuitDescriptionText (0, 0) \"1種花色（僅黑桃）\"", select);
                Assert.Contains("R_btn (0, 0) \"下一頁\"", select);
                // Called for its assertion that no exception was printed.
                TestGame.Log();
            }
            finally
            {
                Environment.SetEnvironmentVariable("STEAM_LANGUAGE", steam);
            }
        }

        /// <summary>Without Steam the first run's language comes from the system culture.</summary>
        [Theory]
        [InlineData("ja-JP", "ゲーム開始")]
        [InlineData("zh-CN", "开始游戏")]
        [InlineData("zh-TW", "開始遊戲")]
        [InlineData("fr-FR", "Start")]
        public void WithoutSteamSystemCultureChoosesLanguage(string culture, string start)
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                // Boot at Logo so the first-run language is picked during the wait, after the
                // Steam object is gone and the culture is set.
                TestGame.Boot("Logo");
                UnityEngine.Object.Destroy(GameObject.Find("SteamManager"));
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                // fr-FR has no text of its own and gives the English label.
                string title = TestGame.Run("wait 600", "dump");
                Assert.Contains("StartGame (0, 0) \"" + start + "\"", title);
                TestGame.Log();
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        /// <summary>Every key src passes to TextManager.GetText (directly or as a footer description) has a text in all four languages.</summary>
        [Fact]
        public void EveryKeyInCodeHasTextInEachLanguage()
        {
            string src = AppContext.BaseDirectory;
            // Walks up from the test binaries until it reaches the folder that holds
            // src/TextManager.cs.
            while (!File.Exists(Path.Combine(src, "src", "TextManager.cs")))
            {
                src = Path.GetDirectoryName(src.TrimEnd('/'));
            }
            var keys = new HashSet<(string scene, string key)>();
            foreach (string file in Directory.GetFiles(Path.Combine(src, "src"), "*.cs"))
            {
                string code = File.ReadAllText(file);
                // For example, `TextManager.Scene.Option, "theme_" + n` gives scene Option, key
                // theme_, and a match in group 3.
                foreach (Match m in Regex.Matches(code, "TextManager\\.Scene\\.(\\w+)\\s*,\\s*\"(\\w+)\"(\\s*\\+)?"))
                {
                    // Built keys like "theme_" + n: one for each of the four themes.
                    var suffixes = m.Groups[3].Success ? new[] { "0", "1", "2", "3" } : new[] { "" };
                    foreach (string suffix in suffixes)
                    {
                        keys.Add((m.Groups[1].Value, m.Groups[2].Value + suffix));
                    }
                }
                foreach (Match call in Regex.Matches(code, "ChangeDescription\\((\\w+|\"\\w+\")\\)"))
                {
                    string arg = call.Groups[1].Value;
                    // For an identifier argument, every `name = "word"` assignment to that name in
                    // the same file counts as a possible footer key.
                    var literals = arg.StartsWith("\"")
                        ? new[] { arg.Trim('"') }
                        : Regex.Matches(code, "\\b" + arg + "\\s*=\\s*\"(\\w+)\"").Select(m => m.Groups[1].Value).ToArray();
                    foreach (string key in literals)
                    {
                        keys.Add(("Footer", key));
                    }
                }
            }

            foreach (TextManager.Scene scene in Enum.GetValues<TextManager.Scene>())
            {
                // Each scene needs at least one found key, so a pattern that stopped matching
                // fails here.
                Assert.Contains(keys, k => k.scene == scene.ToString());
            }
            foreach (var (scene, key) in keys)
            {
                for (int lang = 0; lang < 4; lang++)
                {
                    string text = TextManager.GetText(lang, Enum.Parse<TextManager.Scene>(scene), key);
                    // A text equal to its key, or an empty text, counts as missing.
                    Assert.False(text == key || text == "", scene + "/" + key + " has no text in language " + lang);
                }
            }
            for (int lang = 0; lang < 4; lang++)
            {
                // The Option conditions text must contain the ○ mark in every language.
                Assert.Contains("○", TextManager.GetText(lang, TextManager.Scene.Option, "conditions"));
            }
        }
    }
}
