/*
 * Serves every display text from one static two-level table: the scene picks an inner table, the
 * key picks an array of translations, and the language number picks the entry in that array.
 * GetText is the only way in. It reads the scene's table, looks up the key, and returns the string
 * at the language index, or the key itself when the scene's table lacks it. The table is built
 * once, the first time the class is used, and nothing in the class changes it afterward, so no
 * call order is needed.
 */
using System.Collections.Generic;

/// <summary>
/// The game's texts, looked up by scene and key. Each key holds four strings in
/// LanguageManager.LangName order: Japanese, English, Simplified Chinese, Traditional Chinese.
/// </summary>
public class TextManager
{
    /// <summary>
    /// The scene names which inner table a key is looked up in, so the same key string may exist
    /// under several scenes without clashing, and a key is found only under the scene whose table
    /// holds it.
    /// </summary>
    public enum Scene
    {
        /// <summary>
        /// Holds only the confirm and back labels, so other screens can use them without repeating
        /// them in their own tables.
        /// </summary>
        Common,
        Footer,
        Title,
        Option,
        LevelSelect,
        /// <summary>
        /// Keys for the welcome and restart-confirmation dialogs, each with a title and a body.
        /// </summary>
        Ingame
    }

    /// <summary>
    /// Each of the six Scene values has an entry here, so the Texts[scene] read in GetText finds
    /// any defined scene. Each array must keep exactly four strings in the Language order; a
    /// shorter or reordered array shows the wrong language or throws in GetText.
    /// </summary>
    private static readonly Dictionary<Scene, Dictionary<string, string[]>> Texts = new Dictionary<Scene, Dictionary<string, string[]>>()
    {
        {
            Scene.Common, new Dictionary<string, string[]>()
            {
                // Labels next to the A and B buttons in the footer.
                { "footer_decide", new[] { "決定", "Confirm", "确定", "確定" } },
                { "footer_return", new[] { "戻る", "Back", "返回", "返回" } },
            }
        },
        {
            Scene.Footer, new Dictionary<string, string[]>()
            {
                // Button labels.
                { "tutorial_cancel", new[] { "スキップ", "Skip", "跳过", "略過" } },
                { "option_back", new[] { "保存して戻る", "Save & Back", "保存并返回", "儲存並返回" } },
                { "howto_prev", new[] { "前へ", "Previous", "上一页", "上一頁" } },
                { "howto_next", new[] { "次へ", "Next", "下一页", "下一頁" } },
                // Descriptions of the selected menu item.
                { "start_menu_start", new[] { "ステージを選んでゲームを始めます。", "Choose a stage and start playing.", "选择关卡，开始游戏。", "選擇關卡，開始遊戲。" } },
                { "start_menu_howto", new[] { "遊び方とルールを確認します。", "Learn the rules and controls.", "查看游戏规则和操作方法。", "查看遊戲規則與操作方式。" } },
                { "start_menu_option", new[] { "ゲームの設定を変更します。", "Change the game settings.", "更改游戏设置。", "變更遊戲設定。" } },
                { "option_menu_1", new[] { "カーソルの移動速度を調整します。", "Adjust how fast the cursor moves.", "调整光标的移动速度。", "調整游標的移動速度。" } },
                { "option_menu_2", new[] { "ONにすると、カードを持っている間は置ける列にだけカーソルが移動します。", "When ON, the cursor only stops at columns where the held cards can go.", "开启后，拿着卡牌时光标只会移到可以放置的列。", "開啟後，拿著卡牌時游標只會移到可以放置的列。" } },
                { "option_menu_3", new[] { "ヒント機能のON/OFFを切り替えます。", "Turn the hint feature on or off.", "开启或关闭提示功能。", "開啟或關閉提示功能。" } },
                { "option_menu_4", new[] { "カーソル移動に使うキーを選びます。", "Choose the keys that move the cursor.", "选择移动光标所用的按键。", "選擇移動游標所用的按鍵。" } },
                { "option_menu_5", new[] { "BGMの音量を調整します。", "Adjust the music volume.", "调整背景音乐的音量。", "調整背景音樂的音量。" } },
                { "option_menu_6", new[] { "効果音の音量を調整します。", "Adjust the sound effect volume.", "调整音效的音量。", "調整音效的音量。" } },
                { "option_menu_7", new[] { "表示する言語を選びます。", "Choose the display language.", "选择显示语言。", "選擇顯示語言。" } },
                { "option_menu_8", new[] { "カードのデザインを選びます。", "Choose the card theme.", "选择卡牌的主题。", "選擇卡牌的主題。" } },
                { "pause_resumption", new[] { "ゲームを再開します。", "Return to the game.", "继续游戏。", "繼續遊戲。" } },
                { "pause_option", new[] { "ゲームの設定を変更します。", "Change the game settings.", "更改游戏设置。", "變更遊戲設定。" } },
                { "pause_restart", new[] { "このステージを最初からやり直します。", "Restart this stage from the beginning.", "从头重新开始本关卡。", "從頭重新開始本關卡。" } },
                { "pause_goto_title", new[] { "ゲームをやめてタイトルに戻ります。", "Quit the game and return to the title screen.", "结束游戏并返回标题画面。", "結束遊戲並返回標題畫面。" } },
            }
        },
        {
            Scene.Title, new Dictionary<string, string[]>()
            {
                { "menu_start", new[] { "ゲーム開始", "Start", "开始游戏", "開始遊戲" } },
                { "menu_howto", new[] { "遊び方", "How to play", "游戏玩法", "遊戲玩法" } },
                { "menu_option", new[] { "オプション", "Options", "选项", "選項" } },
            }
        },
        {
            Scene.Option, new Dictionary<string, string[]>()
            {
                { "theme_0", new[] { "スタンダード", "Standard", "标准", "標準" } },
                { "theme_1", new[] { "クラシック", "Classic", "经典", "經典" } },
                { "theme_2", new[] { "エレガント", "Elegant", "典雅", "典雅" } },
                { "theme_3", new[] { "ロイヤル", "Royal", "皇家", "皇家" } },
                // OptionDisplayTab replaces ○ with the number of stages to clear.
                { "conditions", new[] { "○ステージクリアで解放", "Clear ○ stages to unlock", "通关○个关卡后解锁", "通關○個關卡後解鎖" } },
            }
        },
        {
            Scene.LevelSelect, new Dictionary<string, string[]>()
            {
                { "suits_1", new[] { "1スート（スペードのみ）", "1 suit (Spades only)", "1种花色（仅黑桃）", "1種花色（僅黑桃）" } },
                { "suits_2", new[] { "2スート（スペードとハート）", "2 suits (Spades and Hearts)", "2种花色（黑桃和红心）", "2種花色（黑桃和紅心）" } },
                { "suits_4", new[] { "4スート（すべてのマーク）", "4 suits (all suits)", "4种花色（全部花色）", "4種花色（全部花色）" } },
            }
        },
        {
            Scene.Ingame, new Dictionary<string, string[]>()
            {
                { "first_dialog_title", new[] { "ようこそ", "Welcome", "欢迎", "歡迎" } },
                { "first_dialog_body", new[] { "遊び方を確認しますか？", "Would you like to see how to play?", "要查看游戏玩法吗？", "要查看遊戲玩法嗎？" } },
                { "confirmation_title", new[] { "確認", "Confirm", "确认", "確認" } },
                { "confirmation_body", new[] { "今のゲームの進行は失われます。よろしいですか？", "Your progress in this game will be lost. Are you sure?", "当前的游戏进度将会丢失。确定吗？", "目前的遊戲進度將會遺失。確定嗎？" } },
            }
        },
    };

    /// <summary>
    /// lang is a LanguageManager.LangName value. An unknown key comes back as itself, so a missing
    /// text shows up on screen.
    /// </summary>
    public static string GetText(int lang, TextManager.Scene scene, string key)
    {
        string[] texts;
        // A missing key is not an error here; only a Scene value cast from an undefined number
        // would make the outer indexer throw KeyNotFoundException.
        if (!Texts[scene].TryGetValue(key, out texts))
        {
            // For example, GetText(1, Scene.Title, "menu_quit") returns "menu_quit", because that
            // key is not in the Title table.
            return key;
        }
        // The index comes straight from lang: Language.English is 1, so GetText(1, Scene.Title,
        // "menu_start") returns "Start". A lang outside 0 to 3 throws IndexOutOfRangeException
        // instead of falling back.
        return texts[lang];
    }
}
