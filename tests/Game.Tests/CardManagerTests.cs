using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The board of the GamePlay scene, played with keys (arrows, Z = A, X = B, C = deal, V = whole run, H = hint).
    /// </summary>
    [Collection("Game")]
    public class CardManagerTests : IDisposable
    {
        private static readonly int[] Start = { 0, 6, 12, 18, 24, 29, 34, 39, 44, 49 };

        private int cursorColumn;

        private static CardManager Board
        {
            get { return GameObject.Find("CardManager").GetComponent<CardManager>(); }
        }

        private static string Score
        {
            get { return GameObject.Find("GameDisplay").transform.Find("Score").GetComponent<Text>().text; }
        }

        /// <summary>
        /// Chooses the stage as SelectStageDialog does (from a crafted deck file when given), boots GamePlay
        /// and waits for the opening deal.
        /// </summary>
        private string Play(int stage, (int suit, int rank)[] deck = null)
        {
            string assets = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (deck != null)
            {
                string data = TestGame.TempFolder();
                Directory.CreateDirectory(Path.Combine(data, "StreamingAssets", "DeckData"));
                File.WriteAllText(Path.Combine(data, "StreamingAssets", "DeckData", "stage_" + stage + ".txt"),
                    string.Join(",", deck.Select(c => c.suit + "," + c.rank)) + "\n");
                Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
            }
            try
            {
                new LevelCardDealer().SetDeck(stage);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
            }
            string save = TestGame.Boot("GamePlay");
            TestGame.Run("wait 100");
            this.cursorColumn = 0;
            return save;
        }

        /// <summary>
        /// Leaves the real stage 1 as the chosen deck, not a crafted one, for whatever boots GamePlay next.
        /// </summary>
        public void Dispose()
        {
            new LevelCardDealer().SetDeck(1);
        }

        private void Go(int column)
        {
            for (; this.cursorColumn < column; this.cursorColumn++)
            {
                TestGame.Run("RightArrow");
            }
            for (; this.cursorColumn > column; this.cursorColumn--)
            {
                TestGame.Run("LeftArrow");
            }
        }

        /// <summary>
        /// Takes the whole run of one column (V) and drops it (Z) on another.
        /// </summary>
        private void Move(int from, int to)
        {
            this.Go(from);
            TestGame.Run("V");
            this.Go(to);
            TestGame.Run("Z");
            Settle();
        }

        private void Moves(string moves)
        {
            foreach (string move in moves.Split(' '))
            {
                this.Move(move[0] - '0', move[1] - '0');
            }
        }

        private static void Settle()
        {
            TestGame.Run("wait 15");
            for (int i = 0; i < 60 && Board.isCardAction; i++)
            {
                TestGame.Run("wait 1");
            }
        }

        private static void Deal(int times)
        {
            for (int i = 0; i < times; i++)
            {
                TestGame.Run("C", "wait 40");
            }
        }

        /// <summary>
        /// Every column top to foot (suit, rank, "#" face down, position) and the stock's size.
        /// </summary>
        private static string Snapshot()
        {
            var text = new StringBuilder();
            for (int column = 0; column < 10; column++)
            {
                Card card;
                for (int row = 0; (card = Board.GetCard(column, row)) != null; row++)
                {
                    text.Append(card.suit).Append(card.rank).Append(card.IsFaceUp() ? "@" : "#@").Append(Pos(card)).Append(' ');
                }
                text.Append("| ");
            }
            return text.Append("stock ").Append(Stock()).ToString();
        }

        private static string Pos(Component thing)
        {
            Vector3 p = thing.transform.position;
            return Math.Round(p.x) + "," + Math.Round(p.y);
        }

        private static int Stock()
        {
            return Regex.Matches(TestGame.Run("dump"), @"^Card\(Clone\) \(1717, -940\)", RegexOptions.Multiline).Count;
        }

        private static int Rows(int column)
        {
            return Board.GetMaxRowNum(column) + 1;
        }

        private static string Foot(int column)
        {
            Card card = Board.GetCard(column, Board.GetMaxRowNum(column));
            return card.suit.ToString()[0] + card.rank.ToString();
        }

        private static string LogSince(int length)
        {
            return TestGame.Log().Substring(length);
        }

        /// <summary>
        /// Pairs of columns (leader 2p: foot K, dealt Q..8; follower 2p+1: foot 7, dealt 6..2, an ace
        /// above the 7) give five runs after the deals and two moves each; three more runs are dug
        /// out of the face-down cards, card by card (ClearMoves).
        /// </summary>
        private static (int, int)[] ClearDeck()
        {
            var deck = new (int, int)[104];
            string[] dig = { "H13 H13 H12 H11 H10", "H12 H11 H10 H9", "H8 H7 H6 H5 H4", "H3 H2 H1 S13", "S12 S11 S10 S9",
                "S8 S7 S6", "S5 S4 S3 S2", "S1 H9 H8", "H7 H6 H5 H4", "H3 H2 H1" };
            for (int column = 0; column < 10; column++)
            {
                int foot = Start[column] + (column < 4 ? 5 : 4);
                int suit = column / 2 % 2;
                bool leader = column % 2 == 0;
                deck[foot] = (suit, leader ? 13 : 7);
                if (!leader)
                {
                    deck[foot - 1] = (suit, 1);
                }
                for (int k = 0; k < 5; k++)
                {
                    deck[54 + 10 * k + column] = (suit, (leader ? 12 : 6) - k);
                }
                string[] cards = dig[column].Split(' ');
                for (int i = 0; i < cards.Length; i++)
                {
                    deck[foot - (leader ? 1 : 2) - i] = (cards[i][0] == 'S' ? 0 : 1, int.Parse(cards[i].Substring(1)));
                }
            }
            return deck;
        }

        private const string ClearMoves = "10 10 32 32 54 54 76 76 98 98 10 10 10 10 20 20 20 20 20 30 30 30 "
            + "31 41 41 41 41 51 51 51 61 61 61 61 71 01 01 01 01 71 71 81 81 81 81 91 91 91";

        /// <summary>
        /// Feet K♠ Q♥ J♠ K♣ (column 4: Q♠..8♠ from the foot up) 5♦ J♥ 10♣ 3♠ 9♦; the rest of two packs
        /// in order.
        /// </summary>
        private static (int, int)[] RulesDeck()
        {
            var chosen = new Dictionary<int, (int, int)>
            {
                { 5, (0, 13) }, { 11, (1, 12) }, { 17, (0, 11) }, { 23, (2, 13) }, { 33, (3, 5) },
                { 38, (1, 11) }, { 43, (2, 10) }, { 48, (0, 3) }, { 53, (3, 9) },
            };
            for (int i = 0; i < 5; i++)
            {
                chosen[28 - i] = (0, 12 - i);
            }
            return Deck(chosen);
        }

        /// <summary>
        /// Column 4 K♦ under 9♠..Q♠, column 3's foot K♣; the deals give column 4 Q♦..9♦ and then A♦,
        /// column 5 (foot 8♦) 7♦..4♦, and in the fourth deal columns 6, 7 and 8 3♦, 2♦ and A♦.
        /// </summary>
        private static (int, int)[] EmptyingDeck()
        {
            var chosen = new Dictionary<int, (int, int)> { { 23, (2, 13) }, { 24, (3, 13) }, { 33, (3, 8) }, { 90, (3, 3) }, { 91, (3, 2) }, { 92, (3, 1) }, { 98, (3, 1) } };
            for (int i = 0; i < 4; i++)
            {
                chosen[25 + i] = (0, 9 + i);
                chosen[58 + 10 * i] = (3, 12 - i);
                chosen[59 + 10 * i] = (3, 7 - i);
            }
            return Deck(chosen);
        }

        /// <summary>
        /// The chosen cards in their places, the rest of two packs in order around them.
        /// </summary>
        private static (int, int)[] Deck(Dictionary<int, (int, int)> chosen)
        {
            var rest = Enumerable.Range(0, 104).Select(i => (i / 13 % 4, i % 13 + 1)).ToList();
            foreach (var card in chosen.Values)
            {
                rest.Remove(card);
            }
            return Enumerable.Range(0, 104).Select(i =>
            {
                if (chosen.TryGetValue(i, out var card))
                {
                    return card;
                }
                card = rest[0];
                rest.RemoveAt(0);
                return card;
            }).ToArray();
        }

        /// <summary>Stage 1 as its file says: 6/6/6/6/5.. cards, only the feet face up, 50 in the stock; clock, score 500, in-game BGM.</summary>
        [Fact]
        public void StageDeckIsLaidOutWithClockRunningAndScore500()
        {
            this.Play(1);
            string[] deck = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "DeckData", "stage_1.txt")).Trim().Split(',');
            for (int column = 0; column < 10; column++)
            {
                int count = column < 4 ? 6 : 5;
                Assert.Equal(count, Rows(column));
                for (int row = 0; row < count; row++)
                {
                    Card card = Board.GetCard(column, row);
                    int i = Start[column] + row;
                    Assert.Equal((int.Parse(deck[2 * i]), int.Parse(deck[2 * i + 1])), ((int)card.suit, card.rank));
                    Assert.Equal(row == count - 1, card.IsFaceUp());
                    Assert.Equal((123 + 186 * column) + "," + -(155 + 15 * row), Pos(card));
                }
            }
            Assert.Equal(50, Stock());
            Assert.Equal("500", Score);
            string second = GameObject.Find("Second").GetComponent<Text>().text;
            TestGame.Run("wait 60");
            Assert.NotEqual(second, GameObject.Find("Second").GetComponent<Text>().text);
            Assert.Contains("play InGame", TestGame.Run("dump"));
        }

        /// <summary>Q picked up (A), refused on a 10 (NG), put back (B), then dropped on the K: the card under it turns up.</summary>
        [Fact]
        public void CursorPicksUpRefusesCancelsAndDrops()
        {
            this.Play(1);
            TestGame.Run("RightArrow", "wait 15", "Z", "wait 15");
            Assert.True(Board.isSelected);
            Assert.False(Board.GetCard(1, 5).gameObject.activeSelf);
            Assert.Contains("  Card(Clone) (299, -240) [set_0/spade_12]", TestGame.Run("dump"));

            int log = TestGame.Log().Length;
            TestGame.Run("RightArrow", "wait 15", "Z", "wait 15");
            Assert.Contains("GameNgAlert", LogSince(log));
            Assert.True(Board.isSelected);
            Assert.Equal(6, Rows(2));

            TestGame.Run("X", "wait 30");
            Assert.False(Board.isSelected);
            Assert.True(Board.GetCard(1, 5).gameObject.activeSelf);
            Assert.Equal("309,-230", Pos(GameObject.Find("Cursor").transform));

            TestGame.Run("Z", "wait 5", "LeftArrow", "wait 15", "Z", "wait 15");
            Assert.Equal("S12", Foot(0));
            Assert.Equal("123,-286", Pos(Board.GetCard(0, 6)));
            Assert.True(Board.GetCard(1, 4).IsFaceUp());
            Assert.Equal("123,-286", Pos(GameObject.Find("Cursor").transform));
            Assert.Equal("499", Score);
        }

        /// <summary>V takes J-10 at once; with "movable column" on, Right skips to the only column with a Q.</summary>
        [Fact]
        public void WholeRunIsTakenAndJumpsToTheNextMovableColumn()
        {
            this.Play(1);
            SavedataManager.GetSavedataManager().SetMovableColumn(true);
            this.Move(2, 3);
            TestGame.Run("V", "wait 5");
            Assert.Equal(2, Board.selectedDummys.Count);
            TestGame.Run("RightArrow", "wait 15");
            Assert.StartsWith("1239,", Pos(GameObject.Find("Cursor").transform));
            TestGame.Run("Z");
            Settle();
            Assert.Equal(new[] { "S12", "S11", "S10" }, Enumerable.Range(4, 3).Select(r => "S" + Board.GetCard(6, r).rank));
            Assert.Equal("S5", Foot(3));
            Assert.Equal("498", Score);
        }

        /// <summary>C deals ten cards face up from the stock.</summary>
        [Fact]
        public void DealPutsOneFaceUpCardOnEachColumn()
        {
            this.Play(1);
            int log = TestGame.Log().Length;
            Deal(1);
            for (int column = 0; column < 10; column++)
            {
                Assert.Equal(column < 4 ? 7 : 6, Rows(column));
                Assert.True(Board.GetCard(column, Board.GetMaxRowNum(column)).IsFaceUp());
            }
            Assert.Equal("123,-286", Pos(Board.GetCard(0, 6)));
            Assert.Equal(40, Stock());
            Assert.Equal("499", Score);
            Assert.Contains("GameDealCard", LogSince(log));
        }

        /// <summary>After five deals, the 7..2 run and then the ace go on K..8: the 13 cards leave and the cards under them turn up.</summary>
        [Fact]
        public void FinishedRunIsReleasedAndTheCardUnderItTurned()
        {
            this.Play(3, ClearDeck());
            Deal(5);
            this.Moves("10");
            Assert.Equal("S1", Foot(1));
            int log = TestGame.Log().Length;
            this.Moves("10");
            Assert.Equal(5, Rows(0));
            Assert.Equal("H13", Foot(0));
            Assert.True(Board.GetCard(0, 4).IsFaceUp());
            Assert.Equal("H12", Foot(1));
            Assert.Equal("593", Score);
            Assert.Equal(13, Regex.Matches(TestGame.Run("dump"), @"^Card\(Clone\) \(123, -940\)", RegexOptions.Multiline).Count);
            string said = LogSince(log);
            Assert.Contains("GameCardRemoveComplete", said);
            Assert.Contains("achievement unlocked: ACHIEVEMENT_1", said);
            Assert.True(SavedataManager.GetSavedataManager().GetAchievementFirstComp());
        }

        /// <summary>B undoes a deal (the same cards come again) and a move with its turn; with nothing left it is refused.</summary>
        [Fact]
        public void UndoTakesBackDealsAndMovesWithTheirTurns()
        {
            this.Play(1);
            string start = Snapshot();
            TestGame.Run("RightArrow", "wait 15", "Z", "wait 5", "LeftArrow", "wait 15", "Z");
            Settle();
            string moved = Snapshot();
            Deal(1);
            string dealt = Snapshot();
            TestGame.Run("X", "wait 40");
            Assert.Equal(moved, Snapshot());
            Deal(1);
            Assert.Equal(dealt, Snapshot());
            TestGame.Run("X", "wait 40", "X", "wait 40");
            Assert.Equal(start, Snapshot());
            Assert.Equal("494", Score);
            Assert.False(Board.CanRedoAction());

            int log = TestGame.Log().Length;
            TestGame.Run("X", "wait 10");
            Assert.Contains("GameNgAlert", LogSince(log));
            Assert.Equal("494", Score);
        }

        /// <summary>While H is held a mark shows where the card under the cursor can go, one for both hint keys; none (NG) for a card with no place.</summary>
        [Fact]
        public void HintMarksTheDestinationWhileHeld()
        {
            this.Play(1);
            TestGame.Run("RightArrow", "RightArrow", "wait 15");
            Input.SetKey(KeyCode.H, true);
            string shown = TestGame.Run("wait 2", "dump");
            Input.SetKey(KeyCode.H, false);
            Assert.Matches(new Regex(@"^Hint \(681, -286\)", RegexOptions.Multiline), shown);
            Assert.DoesNotMatch(new Regex(@"^Hint ", RegexOptions.Multiline), TestGame.Run("wait 2", "dump"));

            // Both hint keys, the pad's L trigger first: one mark, and none once both are up.
            TestGame.Run("axis L_R_Trigger 1", "wait 2");
            Input.SetKey(KeyCode.H, true);
            Assert.Single(Regex.Matches(TestGame.Run("wait 2", "dump"), @"^Hint ", RegexOptions.Multiline));
            Input.SetKey(KeyCode.H, false);
            TestGame.Run("axis L_R_Trigger 0");
            Assert.DoesNotMatch(new Regex(@"^Hint ", RegexOptions.Multiline), TestGame.Run("wait 2", "dump"));

            TestGame.Run("RightArrow", "RightArrow", "RightArrow", "wait 15");
            int log = TestGame.Log().Length;
            Input.SetKey(KeyCode.H, true);
            shown = TestGame.Run("wait 2", "dump");
            Input.SetKey(KeyCode.H, false);
            TestGame.Run("wait 2");
            Assert.DoesNotMatch(new Regex(@"^Hint ", RegexOptions.Multiline), shown);
            Assert.Contains("GameNgAlert", LogSince(log));
        }

        /// <summary>48 moves release all 8 runs: clear screen, saved results, first/last clear, theme flag at 10 and 30 clears, achievements, A back to stage select.</summary>
        [Theory]
        [InlineData(0, 1, false, 0)]
        [InlineData(9, 1, false, 2)]
        [InlineData(29, 2, true, 3)]
        public void EighthReleaseClearsSavesAndAReturnsToStageSelect(int othersCleared, int themes, bool clearedBefore, int themeFlag)
        {
            const int stage = 12;
            string save = this.Play(stage, ClearDeck());
            SavedataManager data = SavedataManager.GetSavedataManager();
            for (int i = 0; i < othersCleared; i++)
            {
                data.SetClearFlag(true, 50 + i);
            }
            data.SetClearFlag(clearedBefore, stage);
            data.SetReleasedThemeNum(themes);
            Deal(5);
            this.Moves(ClearMoves);
            Assert.True(Board.isCardAction);
            TestGame.Run("wait 400");
            Assert.True(Board.isFinishClearAnimation);

            string dump = TestGame.Run("dump");
            string time = GameObject.Find("Minute").GetComponent<Text>().text + ":" + GameObject.Find("Second").GetComponent<Text>().text;
            Assert.Contains("      Time (0, 0) \"" + time + "\"", dump);
            Assert.Contains("      Score (0, 0) \"1247\"", dump);
            Assert.Equal(8, Regex.Matches(dump, @"^Card\(Clone\) \((820|860|900|940|980|1020|1060|1100), -4\d\d\) \[set_0/\w+_13\]", RegexOptions.Multiline).Count);
            Assert.True(data.GetClearFlag(stage));
            Assert.Equal(1247, data.GetBestScore(stage));
            Assert.Equal(time, TimeSpan.FromSeconds(Math.Floor(data.GetBestClearTime(stage))).ToString(@"mm\:ss"));
            Assert.Equal(clearedBefore ? -1 : stage, data.GetFirstClear());
            Assert.Equal(clearedBefore ? stage : -1, data.GetLastClear());
            Assert.Equal(themeFlag, data.GetThemeReleaseFlag());
            Assert.Contains("best_score_12\tint\t1247", File.ReadAllText(Path.Combine(save, "playerprefs.txt")));
            string said = TestGame.Log();
            foreach (int achievement in new[] { 1, 2, 5, 6 })
            {
                Assert.Contains("achievement unlocked: ACHIEVEMENT_" + achievement + "\n", said);
            }

            TestGame.Run("Z", "wait 120");
            Assert.NotNull(GameObject.Find(themeFlag == 0 ? "SelectLevelCanvas" : "ThemeDialog"));
        }

        /// <summary>A held card goes only on a card one rank higher, of any suit; otherwise NG and it stays held.</summary>
        [Theory]
        [InlineData(1, 0, true)]
        [InlineData(2, 0, false)]
        [InlineData(6, 2, false)]
        [InlineData(0, 1, false)]
        public void DropNeedsAFootOneRankHigherOfAnySuit(int from, int to, bool legal)
        {
            this.Play(2, RulesDeck());
            string moving = Foot(from);
            int rows = Rows(to);
            int log = TestGame.Log().Length;
            this.Go(from);
            TestGame.Run("Z", "wait 5");
            this.Go(to);
            TestGame.Run("Z");
            Settle();
            Assert.Equal(!legal, Board.isSelected);
            Assert.Equal(legal ? rows + 1 : rows, Rows(to));
            Assert.Equal(legal, moving == Foot(to));
            Assert.Equal(legal ? "499" : "500", Score);
            Assert.Equal(!legal, LogSince(log).Contains("GameNgAlert"));
        }

        /// <summary>With column 4 emptied the deal is refused and changes nothing; once it holds a card again the deal goes.</summary>
        [Fact]
        public void DealIsRefusedWhileAColumnIsEmpty()
        {
            this.Play(2, RulesDeck());
            this.Moves("43 43 43 43 43");
            Assert.Equal(0, Rows(4));
            Assert.False(Board.CanDealCard());
            string before = Snapshot();
            int log = TestGame.Log().Length;
            Deal(1);
            Assert.Equal(before, Snapshot());
            Assert.Contains("GameNgAlert", LogSince(log));
            Assert.Equal("495", Score);

            this.Moves("84");
            Deal(1);
            Assert.Equal(40, Stock());
            Assert.Equal(2, Rows(4));
        }

        /// <summary>K..A with a heart 10 among spades stays on the board.</summary>
        [Fact]
        public void OnlyAKingToAceRunOfOneSuitIsReleased()
        {
            var deck = ClearDeck();
            deck[74] = (1, 10);
            this.Play(3, deck);
            Deal(5);
            this.Moves("10 10");
            Assert.Equal(18, Rows(0));
            Assert.Equal("S1", Foot(0));
            Assert.Equal(9, Board.GetSelectableRowNumber(0));
            Assert.Equal("493", Score);
            Assert.DoesNotContain("GameCardRemoveComplete", TestGame.Log());
        }

        /// <summary>A deal, or a drop, completes K♦..A♦ on the whole column under the cursor: the release
        /// empties it with no NG sound, and the next key (undo) still works.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReleaseThatEmptiesTheCursorColumnLeavesInputWorking(bool byDrop)
        {
            this.Play(2, EmptyingDeck());
            this.Moves("43 43 43 43");
            Deal(4);
            this.Moves("54 64 74");
            Assert.Equal(12, Rows(4));
            int log = TestGame.Log().Length;
            if (byDrop)
            {
                this.Go(8);
                TestGame.Run("V");
            }
            this.Go(4);
            TestGame.Run("wait 15", byDrop ? "Z" : "C");
            Settle();
            Assert.Equal(0, Rows(4));
            Assert.DoesNotContain("GameNgAlert", LogSince(log));

            TestGame.Run("wait 15", "X");
            Settle();
            Assert.Equal(12, Rows(4));
        }

        /// <summary>Undoing the move that released a run brings back the run, the ace and both face-down cards, each in place.</summary>
        [Fact]
        public void UndoRestoresAReleaseAndItsTurnsExactly()
        {
            this.Play(3, ClearDeck());
            Deal(5);
            this.Moves("10");
            string before = Snapshot();
            this.Moves("10");
            Assert.Equal(5, Rows(0));
            TestGame.Run("X");
            Settle();
            Assert.Equal(before, Snapshot());
            Assert.Equal("492", Score);
            Assert.True(Board.GetCard(1, 4).IsFaceUp());
            Assert.False(Board.GetCard(1, 3).IsFaceUp());
        }
    }
}
