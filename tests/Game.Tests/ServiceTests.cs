// Log's methods are [Conditional("DEBUG")]: keep the calls in any build.
#define DEBUG
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ixlevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The game's services as the game uses them: save data, input, sound, achievements, assets, log, dealers.
    [Collection("Game")]
    public class ServiceTests
    {
        // A real 3x2 RGB PNG file.
        private const string Png3x2 = "89504E470D0A1A0A0000000D49484452000000030000000208020000001216F14D000000104944415478DA63F8CFC000410C70160041D205FB6FF116C70000000049454E44AE426082";

        private const string PadInputs = "joystick button 0=A, joystick button 1=B, joystick button 2=X, joystick button 3=Y, "
            + "joystick button 4=L, joystick button 5=R, joystick button 6=Minus, joystick button 7=Plus, "
            + "L_Stick_V 0.6=Up, L_Stick_V -0.6=Down, L_Stick_V 0.5=, L_Stick_H 0.6=Right, L_Stick_H -0.6=Left, "
            + "D_Pad_V 1=Up, D_Pad_V -1=Down, D_Pad_H 1=Right, D_Pad_H -1=Left, L_R_Trigger 0.1=L, L_R_Trigger -0.1=R";

        // Runs a frame so pending unlocks are stored, then lists the achievement numbers the Steam stand-in showed.
        private static string Unlocked()
        {
            Engine.Frame();
            const string shown = "[steam] achievement unlocked: ACHIEVEMENT_";
            return string.Join(" ", TestGame.Log().Split('\n').Where(line => line.StartsWith(shown)).Select(line => line.Substring(shown.Length).Trim()));
        }

        // Holds a key, pad button ("joystick button N") or axis ("NAME VALUE") for a frame; returns the keys down then.
        private static string Press(InputManager input, string name)
        {
            string[] axis = name.StartsWith("joystick") ? null : name.Split(' ');
            void Hold(bool held)
            {
                if (axis == null)
                {
                    Input.SetButton(name, held);
                }
                else if (axis.Length == 2)
                {
                    Input.SetAxis(axis[0], held ? float.Parse(axis[1], CultureInfo.InvariantCulture) : 0f);
                }
                else
                {
                    Input.SetKey(Enum.Parse<KeyCode>(name), held);
                }
            }
            Hold(true);
            Engine.Frame();
            string down = string.Join("+", Enum.GetValues<InputManager.Key>().Where(key => key != InputManager.Key.MAX && input.GetKeyDown(key)));
            Hold(false);
            Engine.Frame();
            return down;
        }

        private static T Loader<T>(GameObject go) where T : BaseLoader
        {
            T loader = go.AddComponent<T>();
            foreach (var field in new (string, object)[] { ("notChangeFlag", false), ("SpriteName", "pad"), ("SpriteName_Arrow", "arrow"), ("SpriteName_WASD", "wasd") })
            {
                typeof(BaseLoader).GetField(field.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, field.Item2);
            }
            return loader;
        }

        /// <summary>Save data: every setting, flag and record is kept after ConfirmSave and a new start.</summary>
        [Fact]
        public void SaveData_KeptAfterConfirmSaveAndNewStart()
        {
            TestGame.BootWithSave("Title", save =>
            {
                save.SetCursorSpeed(0);
                save.SetMovableColumn(true);
                save.SetShowHint(false);
                save.SetKeyBind(true);
                save.SetBGMVolume(5);
                save.SetSEVolume(1);
                save.SetTheme(2);
                save.SetReleasedThemeNum(3);
                save.SetThemeReleaseFlag(3);
                save.SetLanguageSetting(0);
                save.SetLastSelectStage(42);
                save.SetFirstClear(7);
                save.SetLastClear(8);
                save.SetClearFlag(true, 100);
                save.SetBestClearTimeIfNeed(300f, 100);
                save.SetBestScoreIfNeed(900, 100);
                save.SetFinishTutorial(true);
                save.SetAchievementFirstComp();
                save.SetAchievementNoHint();
                save.SetAchievementNoRedo();
            });
            SavedataManager s = SavedataManager.GetSavedataManager();
            var read = new object[]
            {
                s.GetCursorSpeed(), s.GetMovableColumn(), s.GetShowHint(), s.GetKeyBind(), s.GetBGMVolume(), s.GetSEVolume(),
                s.GetTheme(), s.GetReleasedThemeNum(), s.GetThemeReleaseFlag(), s.GetLanguageSetting(), s.GetLastSelectStage(),
                s.GetFirstClear(), s.GetLastClear(), s.GetClearFlag(100), s.GetClearFlag(99), s.GetBestClearTime(100), s.GetBestScore(100),
                s.GetFinishTutorial(), s.GetAchievementFirstComp(), s.GetAchievementNoHint(), s.GetAchievementNoRedo(),
            };
            Assert.Equal("0 True False True 5 1 2 3 3 0 42 7 8 True False 300 900 True True True True", string.Join(" ", read));
        }

        /// <summary>Save data: a best time is kept only when lower, a best score only when higher; the stage select shows them.</summary>
        [Fact]
        public void SaveData_BestTimeOnlyWhenLower_BestScoreOnlyWhenHigher()
        {
            TestGame.BootWithSave("Title", save =>
            {
                save.SetBestClearTimeIfNeed(300f, 1);
                save.SetBestClearTimeIfNeed(400f, 1);
                save.SetBestScoreIfNeed(900, 1);
                save.SetBestScoreIfNeed(800, 1);
            });
            string screen = TestGame.Run("wait 100", "Return", "wait 60", "dump");
            Assert.Contains("BestTimeText (0, 0) \"05:00\"", screen);
            Assert.Contains("HighScoreText (0, 0) \"900\"", screen);

            SavedataManager save = SavedataManager.GetSavedataManager();
            save.SetBestClearTimeIfNeed(250f, 1);
            save.SetBestScoreIfNeed(1000, 1);
            Assert.Equal(250f, save.GetBestClearTime(1));
            Assert.Equal(1000, save.GetBestScore(1));
            Assert.Equal(5999f, save.GetBestClearTime(2));
            Assert.Equal(0, save.GetBestScore(2));
        }

        /// <summary>Input: GetKeyDown on the frame a key goes down, GetKey from the second held frame, GetKeyUp on release; the title menu follows.</summary>
        [Fact]
        public void Input_KeyDownThenHeldThenUp_MovesTitleCursor()
        {
            TestGame.Boot("Title");
            TestGame.Run("wait 100");
            InputManager input = InputManager.GetInputManager();
            var states = new List<string>();
            void Frame()
            {
                Engine.Frame();
                states.Add(input.GetKeyDown(InputManager.Key.Down) + " " + input.GetKey(InputManager.Key.Down) + " " + input.GetKeyUp(InputManager.Key.Down));
            }
            Input.SetKey(KeyCode.DownArrow, true);
            Frame();
            Frame();
            Input.SetKey(KeyCode.DownArrow, false);
            Frame();
            Assert.Equal(new[] { "True False False", "False True False", "False False True" }, states);
            Assert.Contains("MenuCursor (0, -770)", TestGame.Run("wait 20", "dump"));
            // The menu position is a static kept across boots in this process: put it back.
            Assert.Contains("MenuCursor (0, -670)", TestGame.Run("UpArrow", "wait 20", "dump"));
        }

        /// <summary>Input: the saved key_bind picks the arrow or WASD layout; pad buttons and axes map the same in both.</summary>
        [Theory]
        [InlineData(false, "UpArrow=Up, DownArrow=Down, LeftArrow=Left, RightArrow=Right, Z=A, Return=A, X=B, C=X, V=SubA, H=Hint, Escape=Plus, Tab=Tab, Alpha1=Key1, Alpha9=Key9, Alpha0=Key10, W=, S=, Space=")]
        [InlineData(true, "W=Up, S=Down, A=Left, D=Right, Space=A, Return=A, K=B, L=X, J=SubA, H=Hint, Escape=Plus, Tab=Tab, Alpha1=Key1, Alpha9=Key9, Alpha0=Key10, UpArrow=, DownArrow=, Z=")]
        public void Input_KeyBindLayouts_PadButtonsAndAxes(bool wasd, string keys)
        {
            TestGame.BootWithSave("Title", save =>
            {
                save.GetKeyBind();
                save.SetKeyBind(wasd);
            });
            // The title menu is put aside so the keys reach only InputManager.
            GameObject.Find("TitleCanvas").SetActive(false);
            InputManager input = InputManager.GetInputManager();
            string expected = keys + ", " + PadInputs;
            string actual = string.Join(", ", expected.Split(", ").Select(entry => entry.Split('=')[0]).Select(name => name + "=" + Press(input, name)));
            Assert.Equal(expected, actual);
        }

        /// <summary>Sound: the title plays its BGM and SE at the volume steps from the save data.</summary>
        [Fact]
        public void Sound_TitleBgmAndSeAtSavedVolumes()
        {
            TestGame.BootWithSave("Title", save =>
            {
                save.SetBGMVolume(5);
                save.SetSEVolume(1);
            });
            Assert.Contains("SoundManager(Clone) (0, 0) play Title 1", TestGame.Run("wait 100", "Return", "wait 10", "dump"));
            Assert.Contains("[se] TitleDecide volume 0.2", TestGame.Log());
        }

        /// <summary>Sound: PlayBgmIfNeed keeps the playing track; PlayBgmNext starts its track once the non-looping jingle ends.</summary>
        [Fact]
        public void Sound_IfNeedKeepsTrack_NextStartsAfterJingle()
        {
            TestGame.Boot("Title");
            TestGame.Run("wait 20");
            SoundManager sound = SoundManager.GetSoundManager();
            AudioSource bgm = GameObject.Find("SoundManager(Clone)").GetComponents<AudioSource>()[0];
            float time = bgm.time;
            sound.PlayBgmIfNeed(BgmName.Title);
            Assert.Equal(time, bgm.time);
            Assert.True(time > 0f);

            bool called = false;
            sound.PlayBgmIfNeed(BgmName.Jingle, false);
            sound.PlayBgmNext(BgmName.Title, () => called = true);
            Assert.Contains("play Jingle 0.6", TestGame.Run("wait 55", "dump"));
            Assert.False(called);
            Assert.Contains("play Title 0.6", TestGame.Run("wait 10", "dump"));
            Assert.True(called);
            Assert.Contains("finish jingle", TestGame.Log());
        }

        /// <summary>Achievements: a theme release on the title and all hard stages cleared on the stage select unlock, each shown once stored.</summary>
        [Fact]
        public void Achievements_TitleAndStageSelectUnlock()
        {
            TestGame.BootWithSave("Title", save =>
            {
                for (int stage = 31; stage <= 100; stage++)
                {
                    save.SetClearFlag(true, stage);
                }
                save.SetFirstClear(31);
                save.SetThemeReleaseFlag(2);
            });
            TestGame.Run("wait 100", "Return", "wait 120");
            Assert.Equal("3", Unlocked());
            TestGame.Run("Return", "wait 120");
            Assert.Equal("3 9", Unlocked());
            Assert.True(AchievementManager.IsUnlockAchievement(Achievement.ACHIEVEMENT_9));
        }

        /// <summary>Achievements on a clear: no hint and no undo count on normal, time &lt;= 480 s and score &gt;= 1190 on hard.</summary>
        [Theory]
        [InlineData(true, true, 480f, 1190, true, true, "2 5 6 7 8")]
        [InlineData(true, true, 480.01f, 1189, true, true, "2 5 6")]
        [InlineData(false, true, 1f, 9999, false, true, "2 6")]
        [InlineData(true, true, 1f, 9999, false, false, "2")]
        public void Achievements_ClearConditions(bool noHint, bool noUndo, float time, int score, bool hard, bool normal, string expected)
        {
            TestGame.Boot("Title");
            AchievementChecker.CheckClearAchievement(noHint, noUndo, time, score, hard, normal);
            Assert.Equal(expected, Unlocked());
        }

        /// <summary>Achievements by stage clear count: all of 31-100 gives 9, all 100 also 10.</summary>
        [Theory]
        [InlineData(0, "9 10")]
        [InlineData(30, "9")]
        [InlineData(31, "")]
        public void Achievements_StageClearCounts(int unclearedStage, string expected)
        {
            TestGame.Boot("Title");
            SavedataManager save = SavedataManager.GetSavedataManager();
            for (int stage = 1; stage <= 100; stage++)
            {
                save.SetClearFlag(stage != unclearedStage, stage);
            }
            AchievementChecker.CheckStageClearStateAchievement();
            Assert.Equal(expected, Unlocked());
        }

        /// <summary>Achievements: the first release gives 1; of the themes only 2 and 3 unlock (3 and 4).</summary>
        [Theory]
        [InlineData(0, "1")]
        [InlineData(1, "")]
        [InlineData(3, "4")]
        public void Achievements_FirstReleaseAndThemes(int theme, string expected)
        {
            TestGame.Boot("Title");
            if (theme == 0)
            {
                AchievementChecker.CheckFirstComp();
            }
            else
            {
                AchievementChecker.ThemeReleaseAchievement(theme);
            }
            Assert.Equal(expected, Unlocked());
        }

        /// <summary>Assets: a PNG file in StreamingAssets is loaded as a sprite before Resources, and then comes from the cache.</summary>
        [Fact]
        public void Assets_StreamingPngBeforeResources_Cached()
        {
            string data = TestGame.TempFolder();
            string icon = data + "/StreamingAssets/howto/ui_tutorial_icon_0";
            Directory.CreateDirectory(Path.GetDirectoryName(icon));
            File.WriteAllBytes(icon, Convert.FromHexString(Png3x2));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
            try
            {
                TestGame.Boot("Title");
                string screen = TestGame.Run("wait 100", "Return", "wait 40", "dump");
                Assert.Contains("dot_0 (0, 0) []", screen);
                Assert.Contains("dot_1 (30, 0) [howto/ui_tutorial_icon_1]", screen);

                Sprite png = AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_0");
                Assert.Equal("3x2", png.rect.width + "x" + png.rect.height);
                File.Delete(icon);
                Assert.Same(png, AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_0"));
                AssetLoader.Remove("howto/ui_tutorial_icon_0");
                Assert.Equal("howto/ui_tutorial_icon_0", AssetLoader.Load<Sprite>("howto/ui_tutorial_icon_0").name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
            }
        }

        /// <summary>Assets: a file that is no PNG is kept as bytes (no sprite); a path found nowhere gives null and ends loading.</summary>
        [Fact]
        public void Assets_OtherFileKeptAsBytes_MissingGivesNull()
        {
            string data = TestGame.TempFolder();
            Directory.CreateDirectory(data + "/StreamingAssets/howto");
            File.WriteAllText(data + "/StreamingAssets/howto/notes", "hello");
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
            try
            {
                TestGame.Boot("Title");
                Assert.Null(AssetLoader.Load<Sprite>("howto/notes"));
                Assert.Equal("hello", AssetLoader.Load<string>("howto/notes"));
                Assert.Null(AssetLoader.Load<GameObject>("nothing/here"));
                Assert.False(AssetLoader.isLoading);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
            }
        }

        /// <summary>Assets: a load with no type reaches Resources; a synchronous load during an async one of the same path leaves both with the asset.</summary>
        [Fact]
        public void Assets_UntypedLoadFromResources_SyncLoadDuringAsync()
        {
            TestGame.Boot("Title");
            Assert.IsType<GameObject>(AssetLoader.Load("ingame/DummyCard"));

            LoadHandler<GameObject> pending = AssetLoader.LoadAsync<GameObject>("ingame/Card");
            GameObject card = AssetLoader.Load<GameObject>("ingame/Card");
            TestGame.Run("wait 5");
            Assert.True(pending.isDone);
            Assert.Same(card, pending.asset);
            TestGame.Log();
        }

        /// <summary>ImageLoader and SpriteLoader show the arrow sprite, the pad sprite after a pad button, the WASD sprite with that layout.</summary>
        [Fact]
        public void Loaders_ChoosePadArrowOrWasdSprite()
        {
            TestGame.Boot("Title");
            Loader<ImageLoader>(new GameObject("image").AddComponent<Image>().gameObject);
            Loader<SpriteLoader>(new GameObject("sprite").AddComponent<SpriteRenderer>().gameObject);
            var shown = new List<string>();
            void Show()
            {
                shown.Add(GameObject.Find("image").GetComponent<Image>().sprite.name + " " + GameObject.Find("sprite").GetComponent<SpriteRenderer>().sprite.name);
            }
            Engine.Frame();
            Show();
            TestGame.Run("joystick button 0");
            Show();
            TestGame.Run("LeftArrow");
            Show();
            SavedataManager.GetSavedataManager().SetKeyBind(true);
            TestGame.Run("wait 1");
            Show();
            Assert.Equal(new[] { "title/arrow title/arrow", "title/pad title/pad", "title/arrow title/arrow", "title/wasd title/wasd" }, shown);
        }

        /// <summary>Log: each channel writes a line tagged with its name and time; arguments after the first fill the message, and braces with no arguments stay as written.</summary>
        [Fact]
        public void Log_ChannelsWriteTaggedLines()
        {
            TestGame.Boot("Title");
            Log.Loading("plain");
            Log.LoadingWarning("file {1}", "AssetLoader", "x.png");
            Log.Event("e {0} {x}");
            Log.EventError("ee");
            Log.Save("s");
            Log.Movie("m");
            Log.OneSystem("o");
            Log.NetworkError("n");
            string log = Regex.Replace(TestGame.Log().Replace("\r", ""), @" \(\d\d:\d\d:\d\d\)\]", "]");
            Assert.Contains("[loading]plain\nWarning: [loading]AssetLoader: file x.png\n[event]e {0} {x}\nError: [event]ee\n[save]s\n[movie]m\n[onesystem]o\nError: [network]n\n", log);
        }

        /// <summary>Dealers: 104 cards, 8 of each rank, suit mix by stage number mod 3; the debug dealer deals 8 ordered spade runs; GetDeck gives copies.</summary>
        [Fact]
        public void Dealers_DealRandomAndDebugDecks_GetDeckCopies()
        {
            TestGame.Boot("Title");
            string Deal(CardDealer dealer, int stage)
            {
                dealer.SetDeck(stage);
                List<InvisibleCard> deck = dealer.GetDeck();
                Assert.Equal(stage, CardDealer.GetLastChooseStage());
                Assert.All(deck, card => Assert.True(card.isFaceUp));
                Assert.All(deck.GroupBy(card => card.rank), rank => Assert.Equal(8, rank.Count()));
                return deck.Count + ": " + string.Join(" ", deck.GroupBy(card => card.suit).OrderBy(suit => suit.Key).Select(suit => suit.Key + " " + suit.Count()));
            }
            Assert.Equal("104: Spades 104", Deal(new RandomCardDealer(), 3));
            Assert.Equal("104: Spades 52 Hearts 52", Deal(new RandomCardDealer(), 4));
            Assert.Equal("104: Spades 26 Hearts 26 Diamonds 26 Clubs 26", Deal(new RandomCardDealer(), 5));

            var debug = new DebugCardDealer();
            Deal(debug, 7);
            List<InvisibleCard> copy = debug.GetDeck();
            Assert.Equal(Enumerable.Range(0, 104).Select(i => i % 13 + 1), copy.Select(card => card.rank));
            copy[0].rank = 99;
            copy[0].isFaceUp = false;
            InvisibleCard again = debug.GetDeck()[0];
            Assert.Equal("1 True", again.rank + " " + again.isFaceUp);
        }
    }
}
