using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Step = DealCardChecker.ShuffleLog;

namespace Game.Tests
{
    [Collection("Game")]
    public class DeckTests : IDisposable
    {
        private static readonly FieldInfo CacheDeck = typeof(CardDealer).GetField("CacheDeck", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly FieldInfo LastChooseStage = typeof(CardDealer).GetField("LastChooseStage", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly string workingDirectory = Directory.GetCurrentDirectory();
        private readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
        private readonly object cacheDeck = CacheDeck.GetValue(null);
        private readonly object lastChooseStage = LastChooseStage.GetValue(null);

        // The dealer's deck cache is static: leave it as found for the game's own tests.
        public void Dispose()
        {
            Directory.SetCurrentDirectory(workingDirectory);
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
            CacheDeck.SetValue(null, cacheDeck);
            LastChooseStage.SetValue(null, lastChooseStage);
        }

        /// <summary>A project folder beside the working directory, as DeckStream's write path expects; returns its DeckData folder.</summary>
        private static string UseTempProject(string suitFolder)
        {
            string root = TestGame.TempFolder();
            string assets = Path.Combine(root, "SpiderSolitaire", "Assets");
            Directory.CreateDirectory(Path.Combine(assets, "StreamingAssets", "DeckData", suitFolder));
            Directory.CreateDirectory(Path.Combine(root, "SpiderSolitaire", "Log", suitFolder));
            Directory.CreateDirectory(Path.Combine(root, "run"));
            Directory.SetCurrentDirectory(Path.Combine(root, "run"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
            return Path.Combine(assets, "StreamingAssets", "DeckData");
        }

        private static void AssertCards(List<InvisibleCard> deck, params Suit[] suits)
        {
            Assert.Equal(104, deck.Count);
            foreach (Suit suit in Enum.GetValues<Suit>())
            {
                for (int rank = 1; rank <= 13; rank++)
                {
                    int expected = suits.Contains(suit) ? 8 / suits.Length : 0;
                    Assert.Equal(expected, deck.Count(c => c.suit == suit && c.rank == rank));
                }
            }
        }

        /// <summary>The generator's deck (accepted by DealCardChecker inside createDeck) is written by DeckStream and loads back as a stage unchanged.</summary>
        [Theory]
        [InlineData(CardDealer.SuitKind.SpadesOnly, 1, "C_", new[] { Suit.Spades })]
        [InlineData(CardDealer.SuitKind.SpadesAndHearts, 7, "B_", new[] { Suit.Spades, Suit.Hearts })]
        public void GeneratedDeckRoundTripsThroughDeckStream(CardDealer.SuitKind kind, int seed, string prefix, Suit[] suits)
        {
            string deckData = UseTempProject(DeckStream.GetSuitDirectoryName(kind));
            // Seeds picked for a quick first deck.
            UnityEngine.Random.InitState(seed);
            var dealer = new LevelCardDealer();
            dealer.suitKind = kind;
            List<InvisibleCard> deck = dealer.createDeck();
            Assert.NotNull(deck);
            AssertCards(deck, suits);

            new DeckStream().OutPutDeckData(kind, 42, deck);
            string written = Assert.Single(Directory.GetFiles(Path.Combine(deckData, DeckStream.GetSuitDirectoryName(kind))));
            Assert.StartsWith(prefix + "0042_", Path.GetFileName(written));
            File.Copy(written, Path.Combine(deckData, "stage_1.txt"));
            new LevelCardDealer().SetDeck(1);
            List<InvisibleCard> loaded = new LevelCardDealer().GetDeck();
            Assert.Equal(deck.Select(c => (c.suit, c.rank)), loaded.Select(c => (c.suit, c.rank)));
        }

        /// <summary>The LevelTest tool scene, run from the player, makes all-suit decks and writes them (and their logs) to the folders its code names.</summary>
        [Fact]
        public void LevelTestSceneWritesAllSuitsDecks()
        {
            string deckData = UseTempProject("AllSuits");
            TestGame.Boot("LevelTest");
            // A seed whose first all-suit deck comes within a hundred attempts (one attempt a frame).
            UnityEngine.Random.InitState(13);
            string[] written = new string[0];
            for (int i = 0; i < 100 && written.Length == 0; i++)
            {
                TestGame.Run("wait 20");
                written = Directory.GetFiles(Path.Combine(deckData, "AllSuits"), "A_*.txt");
            }
            Assert.NotEmpty(written);
            Assert.NotEmpty(Directory.GetFiles("../SpiderSolitaire/Log/AllSuits", "Log_A_*.txt"));
            TestGame.Log();

            File.Copy(written[0], Path.Combine(deckData, "stage_31.txt"));
            new LevelCardDealer().SetDeck(31);
            AssertCards(new LevelCardDealer().GetDeck(), Suit.Spades, Suit.Hearts, Suit.Diamonds, Suit.Clubs);
        }

        /// <summary>Every shipped stage file loads as SelectStageDialog starts it: 104 cards of the stage's suits, no two stages alike.</summary>
        [Fact]
        public void ShippedStagesLoadWithTheirSuits()
        {
            var seen = new HashSet<string>();
            for (int stage = 1; stage <= 100; stage++)
            {
                new LevelCardDealer().SetDeck(stage);
                List<InvisibleCard> deck = new LevelCardDealer().GetDeck();
                Assert.True(seen.Add(string.Join(",", deck.Select(c => c.suit + "_" + c.rank))), "stage " + stage + " deals the same deck as an earlier stage");
                if (stage <= 10)
                {
                    AssertCards(deck, Suit.Spades);
                }
                else if (stage <= 30)
                {
                    AssertCards(deck, Suit.Spades, Suit.Hearts);
                }
                else
                {
                    AssertCards(deck, Suit.Spades, Suit.Hearts, Suit.Diamonds, Suit.Clubs);
                }
            }
        }

        private static Step Move(int from, int count, int to)
        {
            return new Step { MoveKind = 0, FromColumn = from, FromCardNum = count, ToColumn = to };
        }

        private static readonly Step Deal = new Step { MoveKind = 1 };

        private static Step Remove(int column)
        {
            return new Step { MoveKind = 2, ToColumn = column };
        }

        private static bool Check(List<InvisibleCard> deck, params IEnumerable<Step>[] steps)
        {
            return new DealCardChecker().CheckDealCard(deck, new Stack<Step>(steps.SelectMany(s => s).Reverse()));
        }

        /// <summary>
        /// A deck laid out as the checker deals it (columns of 6,6,6,6,5,…; then five deals of ten),
        /// filler everywhere but the given cards.
        /// </summary>
        private static List<InvisibleCard> Deck(params (int column, int row, Suit suit, int rank)[] cards)
        {
            var deck = new List<InvisibleCard>();
            for (int i = 0; i < 104; i++)
            {
                var card = new InvisibleCard();
                card.Init(Suit.Diamonds, 10, false);
                deck.Add(card);
            }
            foreach (var (column, row, suit, rank) in cards)
            {
                // Rows past a column's dealt cards are the cards the deals add to it.
                int dealt = column < 4 ? 6 : 5;
                int index = row < dealt ? (column < 4 ? 6 * column : 24 + 5 * (column - 4)) + row : 54 + 10 * (row - dealt) + column;
                deck[index].Init(suit, rank, false);
            }
            return deck;
        }

        /// <summary>DealCardChecker refuses illegal moves, a deal onto an empty column and a bad release, and accepts the legal ones.</summary>
        [Fact]
        public void CheckerRefusesStepsAgainstTheRules()
        {
            // Column 9: K♠ on top; columns 0–8: Q♠…4♠ on top (7♥ in the mixed deck); the first three
            // deals give column 9 3♠, 2♠, A♠; under column 0's Q♠ lies an 8♦.
            var cards = new List<(int, int, Suit, int)> { (9, 4, Suit.Spades, 13), (9, 5, Suit.Spades, 3), (9, 6, Suit.Spades, 2), (9, 7, Suit.Spades, 1), (0, 4, Suit.Diamonds, 8) };
            var run = Deck(cards.Concat(Enumerable.Range(0, 9).Select(c => (c, c < 4 ? 5 : 4, Suit.Spades, 12 - c))).ToArray());
            var mixed = Deck(cards.Concat(Enumerable.Range(0, 9).Select(c => (c, c < 4 ? 5 : 4, c == 5 ? Suit.Hearts : Suit.Spades, 12 - c))).ToArray());
            Step[] build = Enumerable.Range(0, 9).Select(c => Move(c, 1, 9)).ToArray();
            Step[] deals = { Deal, Deal, Deal };

            Assert.True(Check(run, build, deals, new[] { Remove(9) }));
            Assert.True(Check(run, build, new[] { Move(9, 4, 0) }));
            Assert.False(Check(run, new[] { Move(0, 1, 1) }));
            Assert.False(Check(run, new[] { Move(0, 2, 9) }));
            Assert.False(Check(mixed, build, new[] { Move(9, 4, 0) }));

            Assert.False(Check(run, new[] { Remove(0) }));
            Assert.False(Check(run, build, new[] { Deal, Deal, Remove(9) }));
            Assert.False(Check(mixed, build, deals, new[] { Remove(9) }));

            // Column 9: 5♠…A♠ from bottom to top; columns 0–4 end in 2…6.
            var empty = Deck(Enumerable.Range(0, 5).SelectMany(i => new[] { (9, 4 - i, Suit.Spades, i + 1), (i, i < 4 ? 5 : 4, Suit.Hearts, i + 2) }).ToArray());
            Step[] emptying = Enumerable.Range(0, 5).Select(c => Move(9, 1, c)).ToArray();
            Assert.True(Check(empty, emptying.Take(4), new[] { Deal }));
            Assert.True(Check(empty, emptying));
            Assert.False(Check(empty, emptying, new[] { Deal }));
        }
    }
}
