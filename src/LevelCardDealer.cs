/*
 * Builds card layouts by repeated random trials. Each attempt starts from ten columns, each topped
 * by a face-down rank-0 placeholder. It then places whole descending suit runs, moves single top
 * cards between columns, and now and then pulls the top card of every column into a ten-card deal
 * set. An attempt is done once every suit has been placed, five deal sets exist and the columns
 * hold the required counts; the columns without placeholders, then the deal sets from newest to
 * oldest, form the deck, which DealCardChecker tests against the logged steps. ResetPrepare must
 * run before each MakeDeck because all working lists are fields reused across attempts. createDeck
 * stops at the first accepted deck, while AsyncCreateDeck makes one attempt per frame without end
 * and writes finished decks and batch statistics to files.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelCardDealer : CardDealer
{
    /// <summary>
    /// Number of suit runs that PrepareFields lays out before any move is tried.
    /// </summary>
    private const int StartSetNum = 2;
    /// <summary>
    /// Column count. IsFieldsReady expects 7 entries in columns 0 to 3 and 6 entries in columns 4
    /// to 9, each count including the placeholder.
    /// </summary>
    private const int ColumnNum = 10;
    /// <summary>
    /// Number of ten-card deal sets a finished attempt must hold. It is also the cooldown value
    /// that PrepareFields forces before each starting AddSet.
    /// </summary>
    private const int DealSetNum = 5;

    /// <summary>
    /// Moves made in the current attempt. ResetPrepare resets it, and it is also used to name the
    /// output files.
    /// </summary>
    private int ShuffleCount = 0;
    /// <summary>
    /// Cap on moves per attempt. createDeck counts a deck only if its attempt stayed below this
    /// cap.
    /// </summary>
    private const int MoveNum = 1000;
    /// <summary>
    /// Attempts per createDeck call, and per statistics batch in AsyncCreateDeck.
    /// </summary>
    private const int ChallengeNum = 100000;
    private const int DeckNum = 1;
    /// <summary>
    /// Counts moves since the last AddSet. AddSet refuses to run while it is below 3 and sets it
    /// back to 0 after placing a run.
    /// </summary>
    private int DealCoolTime;
    public SuitKind suitKind; //生成するデッキのスート設定
    /// <summary>
    /// Attempts that MakeDeck abandoned before DealCardChecker ran.
    /// </summary>
    private int miss_num;
    /// <summary>
    /// Decks that passed DealCardChecker in the current AsyncCreateDeck batch.
    /// </summary>
    private int comp_num;
    private int challenge;

    //バグ洗い出し用変数
    private string LogText = string.Empty;
    /// <summary>
    /// Human-readable steps in push order. OutPutStackLog pops them, so the file lists the newest
    /// entry first.
    /// </summary>
    private Stack<string> LogStack = new Stack<string>();

    //プレイ用の変数群
    private List<Suit> RemaingSuits = new List<Suit>();
    /// <summary>
    /// One list per column. Index 0 of each list is a placeholder card, which is left out when the
    /// deck is assembled.
    /// </summary>
    private List<InvisibleCard>[] Fields = new List<InvisibleCard>[ColumnNum];
    /// <summary>
    /// Deal sets in the order GatherCards made them. MakeDeck adds them to the deck from last to
    /// first.
    /// </summary>
    private List<List<InvisibleCard>> DealCards = new List<List<InvisibleCard>>();

    /// <summary>
    /// Cards of recent single-card moves. Shuffle caps this list at ColumnNum + 1 entries, and
    /// CheckInfinityLoop reads it.
    /// </summary>
    private List<List<InvisibleCard>> InfinityGuard = new List<List<InvisibleCard>>();

    /// <summary>
    /// Structured record of every move (MoveKind 0), gather (1) and run placement (2), passed to
    /// DealCardChecker.
    /// </summary>
    private Stack<DealCardChecker.ShuffleLog> checkLog = new Stack<DealCardChecker.ShuffleLog>();

    private string CoroutineLog = string.Empty;

    public LevelCardDealer()
    {

    }

    /// <summary>
    /// テスト用ではない。実際に起動時に呼び出している方
    /// </summary>
    public override void SetDeck(int stage_num)
    {
        // Loads the stored deck for a stage into CardDealer's static fields instead of generating
        // one.
        DeckStream stream = new DeckStream();
        CardDealer.LastChooseStage = stage_num;
        CardDealer.CacheDeck = stream.GetDeckDataWithStageNum(stage_num);
    }

    /// <summary>
    /// Each pass resets state and makes one attempt. With DeckNum = 1 the loop stops at the first
    /// deck built in fewer than MoveNum moves, or after ChallengeNum attempts. The result of the
    /// last attempt is returned, and it may be null.
    /// </summary>
    public List<InvisibleCard> createDeck()
    {
        List<InvisibleCard> deck = null;
        int acceptedCount = 0;
        while (acceptedCount < DeckNum && challenge < ChallengeNum)
        {
            ResetPrepare();
            deck = MakeDeck();
            if (deck != null)
            {
                // A deck counts only if its attempt finished before reaching the move cap.
                if (ShuffleCount < MoveNum)
                {
                    acceptedCount++;
                }
            }

            challenge++;
        }

        // challenge minus miss_num counts attempts that got past MakeDeck's own checks, including
        // ones DealCardChecker then rejected.
        Debug.Log("完走数 " + (challenge - miss_num));

        if (challenge == ChallengeNum)
        {
            Debug.Log("チャレンジ失敗");
        }

        System.DateTime now = System.DateTime.Now;
        Debug.Log("" + now.Hour + "時 " + now.Minute + "分 " + now.Second + "秒に終了");

        compDeck = deck;
        return deck;
    }

    List<InvisibleCard> compDeck = new List<InvisibleCard>();
    /// <summary>
    /// Never ends by itself. It yields a frame before each attempt so the game keeps running, and
    /// after every ChallengeNum attempts it writes a summary and starts a new batch with zeroed
    /// counters.
    /// </summary>
    public IEnumerator AsyncCreateDeck()
    {
        System.DateTime now = System.DateTime.Now;
        CoroutineLog += "" + now.Hour + "時 " + now.Minute + "分 " + now.Second + "秒に開始\n";

        while (true)
        {
            yield return null;

            challenge++;

            ResetPrepare();
            List<InvisibleCard> deck = MakeDeck();

            if (deck != null)
            {
                comp_num++;
                // The step log is written before DeckStream writes the deck, and writing it
                // empties LogStack.
                OutPutStackLog();
                DeckStream stream = new DeckStream();
                stream.OutPutDeckData(suitKind, ShuffleCount, deck);
            }

            if (challenge >= ChallengeNum)
            {
                CoroutineLog += "試行回数          = " + challenge + "\n";
                CoroutineLog += "miss回数          = " + miss_num + "\n";
                CoroutineLog += "シャッフル成功数  = " + (challenge - miss_num) + "\n";
                CoroutineLog += "デッキ完成数      = " + comp_num + "\n";
                // This is float division. For example, 250 decks in 100000 attempts gives 0.0025.
                CoroutineLog += "完成率            = " + (comp_num / (float)challenge) + "\n";
                now = System.DateTime.Now;
                CoroutineLog += "" + now.Hour + "時 " + now.Minute + "分 " + now.Second + "秒に終了\n";
                OutPutLog(CoroutineLog);

                Debug.Log("処理1回終わり");
                CoroutineLog = string.Empty;
                challenge = 0;
                miss_num = 0;
                comp_num = 0;
                now = System.DateTime.Now;
                CoroutineLog += "" + now.Hour + "時 " + now.Minute + "分 " + now.Second + "秒に開始\n";
            }
        }
    }

    /// <summary>
    /// Fields entries are null until the first PrepareFields call, so they are skipped here.
    /// PrepareFields replaces each column list anyway.
    /// </summary>
    private void ResetPrepare()
    {
        ShuffleCount = 0;
        LogText = string.Empty;
        LogStack.Clear();
        RemaingSuits.Clear();

        foreach (var Field in Fields)
        {
            if (null == Field) { continue; }
            Field.Clear();
        }

        foreach (var DealCard in DealCards)
        {
            if (null == DealCard) { continue; }
            DealCard.Clear();
        }
        DealCards.Clear();

        InfinityGuard.Clear();

        checkLog.Clear();
        checkLog.TrimExcess();

    }

    /// <summary>
    /// Whenever Shuffle finds no move, the attempt falls back to gathering a deal set or placing a
    /// run, chosen at random. It returns null and counts a miss when neither is possible.
    /// </summary>
    private List<InvisibleCard> MakeDeck()
    {
        List<InvisibleCard> newCards = new List<InvisibleCard>();
        PrepareRemaingSuits();
        PrepareFields();

        //シャッフル回数の上限
        while (ShuffleCount < MoveNum && !IsFinishShuffle())
        {
            //ここでリピートをとるかとらないか
            if (!Shuffle())
            {
                // Range(0, 100) returns 0 to 99, so the values 51 to 99 (49 out of 100) try a
                // gather first. Otherwise a run placement is tried first.
                if (Random.Range(0, 100) > 50)
                {
                    if (CanGather())
                    {
                        GatherCards();
                    }
                    else if (RemaingSuits.Count > 0)
                    {
                        // AddSet may refuse during its cooldown. The loop then simply calls
                        // Shuffle again.
                        AddSet();
                    }
                    else
                    {
                        miss_num++;
                        return null;
                    }
                }
                else if (RemaingSuits.Count > 0)
                {
                    if (!AddSet())
                    {
                        if (CanGather())
                        {
                            GatherCards();
                        }
                        else
                        {
                            miss_num++;
                            return null;
                        }
                    }
                }
                else if (CanGather())
                {
                    GatherCards();
                }
                else
                {
                    miss_num++;
                    return null;
                }
            }
        }

        foreach (var cards in Fields)
        {
            ListLog(cards, "場のカード", true);
        }

        for (int i = DealCards.Count - 1; i >= 0; i--)
        {
            ListLog(DealCards[i], "山札", true);
        }

        //場にあるカードが移動できなくなって、移動先が無くてそのままシャッフルループ抜けて
        //返せるカードがないままデッキ作成完成扱いになる問題起こしてたので
        //デッキ作成完成できるかしっかりチェック入れよう。
        if (!IsFinishShuffle())
        {
            miss_num++;
            return null;
        }

        // j starts at 1 to leave out each column's placeholder. Columns are read from 0 to 9,
        // bottom card first.
        for (int i = 0; i < Fields.Length; i++)
        {
            for (int j = 1; j < Fields[i].Count; j++)
            {
                newCards.Add(Fields[i][j]);
            }
        }

        // Deal sets are appended from the last one gathered back to the first.
        for (int i = DealCards.Count - 1; i >= 0; i--)
        {
            foreach (var card in DealCards[i])
            {
                newCards.Add(card);
            }
        }

        // The deck is kept only if the checker accepts it along with checkLog. Otherwise null is
        // returned, and miss_num is not increased.
        DealCardChecker checker = new DealCardChecker();
        //問題なくデッキ作成できるか最終テスト
        if (checker.CheckDealCard(newCards, checkLog))
        {
            //問題なかったので返却
        }
        //問題あったので、破棄
        else
        {
            newCards = null;
        }

        return newCards;

    }

    /// <summary>
    /// Fills the pool with setNum suits. SpadesOnly uses Spades for every set, SpadesAndHearts
    /// alternates starting with Spades, and AllSuits cycles Spades, Hearts, Clubs, Diamonds, so i =
    /// 5 gives Hearts.
    /// </summary>
    private void PrepareRemaingSuits()
    {
        for (int i = 0; i < setNum; i++)
        {
            switch (suitKind)
            {
                case SuitKind.SpadesOnly:
                    RemaingSuits.Add(Suit.Spades);
                    break;
                case SuitKind.SpadesAndHearts:
                    RemaingSuits.Add((0 == (i % 2)) ? Suit.Spades : Suit.Hearts);
                    break;
                case SuitKind.AllSuits:
                    //スートをまたも平等に、そして１種類２山にする。
                    switch (i % 4)
                    {
                        case 0:
                            RemaingSuits.Add(Suit.Spades);
                            break;
                        case 1:
                            RemaingSuits.Add(Suit.Hearts);
                            break;
                        case 2:
                            RemaingSuits.Add(Suit.Clubs);
                            break;
                        case 3:
                            RemaingSuits.Add(Suit.Diamonds);
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Must run after PrepareRemaingSuits, because the starting AddSet calls draw suits from that
    /// pool.
    /// </summary>
    private void PrepareFields()
    {
        //プレイ人数の場を用意
        for (int i = 0; i < ColumnNum; i++)
        {
            Fields[i] = new List<InvisibleCard>();

            //カードをセットするとき、一度別のフィールドにセット
            InvisibleCard setCard = new InvisibleCard();
            // A face-down, rank-0 placeholder. ChooseMoveCard never skips a start that sits on a
            // face-down card, and ListLog leaves face-down cards out of the logs.
            setCard.Init(Suit.Spades, 0, false);
            //一度場にセットしてみる
            Fields[i].Add(setCard);
        }

        //カードの移動を開始する前に、最初のセットだけカードの移動を阻害しながら配置する。
        for (int i = 0; i < StartSetNum; i++)
        {
            // AddSet needs DealCoolTime to be at least 3 and resets it to 0, so the value is
            // raised again before each starting run.
            DealCoolTime = DealSetNum;
            //順番に場に配置してく
            AddSet();
        }

    }

    /// <summary>
    /// Tries source columns one at a time, tallest first, until a destination is found. Once every
    /// candidate column has been used up, it returns false and leaves the columns unchanged. On
    /// success it moves the cards, logs the step, and may also place a run or gather a deal set.
    /// </summary>
    private bool Shuffle()
    {
        bool canMove = false;

        CardInfo move_result;
        move_result.column = -1;
        move_result.row = -1;
        int dest_column = -1;

        //移動が終わるかカード移動できなくなるまで。
        List<CardInfo> move_candidate = ChooseMoveCard(Fields);
        // Each ChooseDestinationColumn call removes one column's candidates, so this loop runs out
        // after at most ten failed columns.
        while (!canMove)
        {
            //省く
            if (move_candidate.Count == 0)
            {
                //無理に、場が完成したけど移動先なかったので無理やりループ抜ける
                return false;
            }

            move_result.column = -1;
            move_result.row = -1;
            List<int> destination_candidate = ChooseDestinationColumn(ref move_candidate, ref move_result);

            if (destination_candidate == null || destination_candidate.Count == 0)
            {
                continue;
            }

            dest_column = DecideDestinationColumn(destination_candidate, move_result);
            if (dest_column != -1)
            {
                canMove = true;
            }
        }

        List<InvisibleCard> checkInfinity = new List<InvisibleCard>();

        // Removing the oldest entry before adding a new one keeps at most ColumnNum + 1 entries.
        if (InfinityGuard.Count > ColumnNum)
        {
            InfinityGuard.RemoveAt(0);
        }

        // row - 1 is the card the moved card sits on. Every candidate row is at least 1, so the
        // index stays in range.
        string move_src = "を " + (move_result.column + 1) + "行目の" + Fields[move_result.column][move_result.row - 1].suit + "_" + Fields[move_result.column][move_result.row - 1].rank + " へ移動\n";
        string moveCards = string.Empty;
        for (int i = move_result.row; i < Fields[move_result.column].Count; i++)
        {
            checkInfinity.Add(Fields[move_result.column][i]);
            moveCards += "" + Fields[move_result.column][i].suit + "_" + Fields[move_result.column][i].rank + ", ";
        }

        // Only single-card moves are remembered here, and each candidate from ChooseMoveCard moves
        // exactly one card.
        if (checkInfinity.Count == 1) { InfinityGuard.Add(checkInfinity); }

        int movedNum = Fields[move_result.column].Count - move_result.row;

        //指定した行下から最後にあるカードの削除
        Fields[dest_column].AddRange(Fields[move_result.column].GetRange(move_result.row, (Fields[move_result.column].Count - move_result.row)));
        Fields[move_result.column].RemoveRange(move_result.row, (Fields[move_result.column].Count - move_result.row));

        string destText = "" + (dest_column + 1) + "行目の ";

        LogStack.Push(destText + moveCards + move_src);
        DealCardChecker.ShuffleLog log = new DealCardChecker.ShuffleLog();
        log.MoveKind = 0;
        // Source and target are swapped relative to the move made here. The log names dest_column
        // as the source and the original column as the target.
        log.FromColumn = dest_column;
        log.FromCardNum = movedNum;
        log.ToColumn = move_result.column;
        log.Text = destText + moveCards + move_src;
        checkLog.Push(log);

        // Only the values 91 to 99 pass, so the extra AddSet here and the GatherCards below each
        // happen with a 9-in-100 chance.
        if (Random.Range(0, 100) > 90 && RemaingSuits.Count > 0)
        {
            AddSet();
        }

        //荷物がたまりすぎたら呼び出すやつ
        if (Random.Range(0, 100) > 90 && CanGather())
        {
            GatherCards();
        }


        foreach (var cards in Fields)
        {
            ListLog(cards, "移動後", false);
        }

        // Counts toward the three-move cooldown in AddSet.
        DealCoolTime++;

        ShuffleCount++;
        return true;

    }

    /// <summary>
    /// Adds the position of a column's top card once for each start row i from which the cards up
    /// to the top form a same-suit run that steps down by one, provided the top card also sits on a
    /// same-suit card one rank higher. A start is skipped when the card below it is face up and not
    /// exactly one rank higher. Example: placeholder, S5, S4, S3 yields (column, 3) three times,
    /// for i = 1, 2 and 3. A single card on the placeholder never qualifies, because its rank would
    /// have to be -1.
    /// </summary>
    private List<CardInfo> ChooseMoveCard(List<InvisibleCard>[] _fields)
    {
        List<CardInfo> result = new List<CardInfo>();

        for (int fieldNo = 0; fieldNo < ColumnNum; fieldNo++)
        {
            List<InvisibleCard> line = _fields[fieldNo];

            //五目並べカードチェック
            for (int i = 1; i < line.Count; i++)
            {
                InvisibleCard card = line[i - 1];

                if (card.rank - 1 != line[i].rank && card.isFaceUp)
                {
                    continue;
                }

                for (int j = i; j < line.Count; j++)
                {
                    // At the top card, it is compared with the card directly beneath it. When j
                    // equals i, that is the card below the start.
                    if (j == line.Count - 1)
                    {
                        if ((j - 1) >= 0)
                        {
                            InvisibleCard card1 = line[j];
                            InvisibleCard card2 = line[j - 1];
                            if (card1.rank != (card2.rank - 1) || card1.suit != card2.suit)
                            {
                                break;
                            }
                        }

                        CardInfo info;
                        info.column = fieldNo;
                        info.row = j;
                        result.Add(info);
                        break;
                    }

                    InvisibleCard c1 = line[j];
                    InvisibleCard c2 = line[j + 1];
                    if (c1.rank != (c2.rank + 1) || c1.suit != c2.suit)
                    {
                        break;
                    }

                }
            }
        }
        return result;
    }

    /// <summary>
    /// Picks the tallest column that still has candidates and tries that column's candidates in
    /// random order through CheckDestination. That column is dropped from move_candidate whether or
    /// not a destination was found, so Shuffle's next call tries a different column.
    /// </summary>
    private List<int> ChooseDestinationColumn(ref List<CardInfo> move_candidate, ref CardInfo move_result)
    {
        //候補の中から長い行を見つける
        int longest_column = -1;
        int longest_count = 0;
        for (int i = 0; i < Fields.Length; i++)
        {
            // The strict > means that, among columns of equal height, the lowest index wins.
            if (Fields[i].Count > longest_count)
            {
                bool hasCandidate = false;
                foreach(CardInfo info in move_candidate)
                {
                    if(info.column == i)
                    {
                        hasCandidate = true;
                    }
                }

                if (hasCandidate)
                {
                    longest_count = Fields[i].Count;
                    longest_column = i;
                }
            }
        }

        List<CardInfo> selected_Results = move_candidate.FindAll(card => card.column == longest_column);
        if(selected_Results.Count == 0)
        {
            move_candidate.RemoveAll(card => card.column == longest_column);
        }

        Queue<int> queue = GetRandomChooseQueue(selected_Results.Count);
        List<int> destination_candidate = null;
        while (null == destination_candidate)
        {
            if (queue.Count == 0)
            {
                //candidateから1行丸ごと削除して、次の候補群からもう一度探す。
                move_candidate.RemoveAll(card => card.column == longest_column);

                return null;
            }

            int choose = queue.Dequeue();
            // Each try overwrites move_result, so after a success it holds the candidate that
            // found destinations.
            move_result = selected_Results[choose];
            destination_candidate = CheckDestination(move_result);
        }

        //候補となる移動できるカードを1行丸ごと削除し、次の候補群からもう一度探す。
        move_candidate.RemoveAll(card => card.column == longest_column);

        return destination_candidate;
    }

    /// <summary>
    /// A column other than the source qualifies in three cases. It may have at most three entries
    /// (the placeholder plus two cards). Its top three cards may fail to form a same-suit run
    /// stepping down by one. Or they do form one and the moved card is one rank below the top card;
    /// for example, a top H7 over H8 over H9 accepts only rank 6.
    /// </summary>
    private List<int> CheckDestination(CardInfo selected)
    {
        List<int> destination_candidate = new List<int>();
        for (int col = 0; col < ColumnNum; col++)
        {
            if (selected.column == col)
            {
                continue;
            }

            List<InvisibleCard> cards = Fields[col];
            if (cards.Count <= 3)
            {
                destination_candidate.Add(col);
            }
            else
            {
                int i = cards.Count;

                //五目並べカードチェック
                InvisibleCard c_0 = cards[i - 1];
                InvisibleCard c_1 = cards[i - 2];
                InvisibleCard c_2 = cards[i - 3];

                if (c_0.rank != (c_1.rank - 1) || c_0.rank != (c_2.rank - 2))
                {
                    destination_candidate.Add(col);
                    continue;
                }
                else if (c_0.suit != c_1.suit || c_0.suit != c_2.suit)
                {
                    destination_candidate.Add(col);
                    continue;
                }

                if (Fields[selected.column][selected.row].rank != (c_0.rank - 1))
                {
                    continue;
                }

                destination_candidate.Add(col);
            }
        }


        //これは最後が揃ってたら、空いてる列に移動させてフィールドを空ける処理。

        if (Fields[selected.column].Count - 1 == selected.row)
        {
            List<int> shortest_columns = new List<int>();
            int shortest_count = 100;
            foreach (var candidate in destination_candidate)
            {
                if (Fields[candidate].Count < shortest_count)
                {
                    shortest_count = Fields[candidate].Count;
                    shortest_columns.Clear();
                    shortest_columns.Add(candidate);
                }
                else if (Fields[candidate].Count == shortest_count)
                {
                    shortest_columns.Add(candidate);
                }
            }

            if (shortest_columns.Count > 0)
            {
                return shortest_columns;
            }
        }

        //列の最大枚数を絞ってディールを起動しやすくして、ディールの時と同じようにして。
        List<int> dest_column = new List<int>();
        foreach (var candidate in destination_candidate)
        {
            // Same per-column targets as IsFieldsReady: 6 cards for columns 0 to 3, 5 for the
            // rest, plus the placeholder.
            int standardValue = candidate < 4 ? 6 : 5;

            if ((Fields[candidate].Count) < (standardValue + 1))
            {
                dest_column.Add(candidate);
            }
        }

        if (dest_column.Count > 0)
        {
            return dest_column;
        }

        if (ShuffleCount < 4 || ShuffleCount > 40)
        {
            List<int> oneCards = new List<int>();
            foreach (var candidate in destination_candidate)
            {
                if ((Fields[candidate].Count) <= 2)
                {
                    oneCards.Add(candidate);
                }
            }

            if (oneCards.Count > 0)
            {
                return oneCards;
            }
        }

        // Returning null instead of an empty list is how ChooseDestinationColumn learns that this
        // candidate has no destination.
        return destination_candidate.Count == 0 ? null : destination_candidate;
    }

    /// <summary>
    /// Tries the destinations in random order. It returns the first one that passes the king-column
    /// check and still leaves at least one movable card after the move. It returns -1 when none
    /// does, or when the moving cards repeat too often.
    /// </summary>
    private int DecideDestinationColumn(List<int> dest_candidate, CardInfo move_result)
    {
        if (null == dest_candidate)
        {
            return -1;
        }

        Queue<int> queue = GetRandomChooseQueue(dest_candidate.Count);
        int dest_column = -1;

        // A move whose cards match more than three remembered moves is refused outright.
        if (CheckInfinityLoop(move_result))
        {
            return dest_column;
        }

        // Collects the columns whose first real card, at index 1 just above the placeholder, has
        // rank 13.
        List<int> kingsStreet = new List<int>();
        for (int cc = 0; cc < Fields.Length; cc++)
        {
            if (Fields[cc].Count <= 1)
            {
                continue;
            }

            if (13 == (Fields[cc][1].rank))
            {
                kingsStreet.Add(cc);
            }
        }

        while (dest_column == -1)
        {
            if (queue.Count == 0)
            {
                //候補となる移動できるカードが無い。
                return -1;
            }

            int destination = queue.Dequeue();
            int candidate = dest_candidate[destination];
            // When three or more such columns exist and the candidate is one of them, the
            // candidate is skipped unless sameChess reaches 3.
            if (kingsStreet.Exists(n => n == candidate) && kingsStreet.Count >= 3)
            {
                //内戦を２つ以下に止める処理。
                int sameChess = 0;
                for (int ma = 0; ma < kingsStreet.Count; ma++)
                {
                    List<InvisibleCard> cards = Fields[kingsStreet[ma]];
                    for (int mi = 2; mi < cards.Count; mi++)
                    {
                        if (cards[mi].rank != (cards[mi - 1].rank - 1) || cards[mi].suit != cards[mi - 1].suit)
                        {
                            break;
                        }
                        else if (mi == (kingsStreet.Count - 1))
                        {
                            if (kingsStreet[ma] == candidate)//移動先の連鎖が途切れるかチェック
                            {
                                if (cards[mi].rank == (Fields[move_result.column][move_result.row].rank + 1))//すべてのキングストリートの中で最後のが移動したら途切れる状態か
                                {
                                    sameChess++;
                                }
                            }
                            else
                            {
                                sameChess++;
                            }
                        }
                    }
                }

                if (sameChess < 3)
                {
                    continue;
                }
            }

            // The move is tested on a copy built from new cards, so Fields is not touched during
            // the test.
            List<InvisibleCard>[] virtulField = new List<InvisibleCard>[ColumnNum];
            for (int fNo = 0; fNo < Fields.Length; fNo++)
            {
                virtulField[fNo] = new List<InvisibleCard>();

                for (int row = 0; row < Fields[fNo].Count; row++)
                {
                    InvisibleCard FieldInvisible = Fields[fNo][row];
                    InvisibleCard copyInvisible = new InvisibleCard();
                    copyInvisible.Init(FieldInvisible.suit,FieldInvisible.rank, FieldInvisible.isFaceUp);

                    virtulField[fNo].Add(copyInvisible);
                }
            }
            
            virtulField[candidate].AddRange(virtulField[move_result.column].GetRange(move_result.row, (virtulField[move_result.column].Count - move_result.row)));
            virtulField[move_result.column].RemoveRange(move_result.row, (virtulField[move_result.column].Count - move_result.row));


            
            List<CardInfo> canMoveVirtual = ChooseMoveCard(virtulField);
            if (canMoveVirtual.Count == 0)
            {
                //移動後に、移動可能カードが無い候補は除く。
                continue;
            }

            dest_column = candidate;
        }

        return dest_column;
    }

    //無限ループするカードを記録しよう。
    private bool CheckInfinityLoop(CardInfo move_result)
    {
        // Takes the cards from move_result.row to the top and counts the InfinityGuard entries of
        // the same length whose cards are all equal position by position under !=. More than three
        // matches refuses the move.
        int duplicate = 0;
        List<InvisibleCard> checkInfinity = new List<InvisibleCard>();
        List<InvisibleCard> cards = Fields[move_result.column];
        for (int i = move_result.row; i < cards.Count; i++)
        {
            checkInfinity.Add(cards[i]);
        }

        foreach (var check in InfinityGuard)
        {
            if (check.Count == checkInfinity.Count)
            {
                bool isMatch = true;
                for (int s = 0; s < check.Count; s++)
                {
                    if (check[s] != checkInfinity[s])
                    {
                        isMatch = false;
                    }
                }

                if (isMatch)
                {
                    duplicate++;
                }
            }
        }

        if (3 < duplicate)
        {

            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs at least three moves since the last placement and a non-empty RemaingSuits list. With
    /// no suits left, GetRandomChooseQueue returns an empty queue, and Dequeue on an empty queue
    /// throws. The method picks a random suit and a random usable column, appends ranks setCardNum
    /// down to 1 face up, and then removes that suit from the pool.
    /// </summary>
    private bool AddSet()
    {
        if (DealCoolTime < 3)
        {
            return false;
        }

        //引く山を決めてランダムに
        Queue<int> queueSuit = GetRandomChooseQueue(RemaingSuits.Count);
        int suitIndex = queueSuit.Dequeue();
        Suit suit = RemaingSuits[suitIndex];

        //場所決めて無作為に
        Queue<int> queueField = GetRandomChooseQueue(Fields.Length);
        int whereField = -1;
        bool findField = false;
        while (!findField)
        {
            if (queueField.Count == 0)
            {
                //すべて埋まってる
                return false;
            }

            whereField = queueField.Dequeue();
            List<InvisibleCard> cards = Fields[whereField];

            // A column is usable if it has at most two cards above the placeholder, or if its top
            // three ranks do not step down by one. Unlike CheckDestination, suits are not compared
            // here.
            if(cards.Count <= 3)
            {
                findField = true;
                continue;
            }

            int n = cards.Count;
            if (cards[n-1].rank != (cards[n-2].rank - 1) || cards[n-1].rank != (cards[n-3].rank - 2))
            {
                findField = true;
                continue;
            }
        }

        for (int i = setCardNum; i > 0; i--)
        {
            InvisibleCard setCard = new InvisibleCard();
            setCard.rank = i;
            setCard.suit = suit;
            setCard.isFaceUp = true;
            Fields[whereField].Add(setCard);
        }

        string removeText = "" + (whereField + 1) + "行目の " + suit.ToString() + "が揃ったので取り除く\n";
        LogStack.Push(removeText);
        RemaingSuits.RemoveAt(suitIndex);
        DealCardChecker.ShuffleLog log = new DealCardChecker.ShuffleLog();
        log.MoveKind = 2;
        log.FromColumn = -1;
        log.FromCardNum = -1;
        log.ToColumn = whereField;
        log.Text = removeText;
        checkLog.Push(log);

        // Restarts the cooldown that Shuffle counts up.
        DealCoolTime = 0;

        return true;
    }

    //移動しない最終防衛ライン用のなんか
    private bool CanGather()
    {
        // Gathering needs fewer than five deal sets and at least three entries in every column.
        // After its top card is taken, each column therefore keeps at least one real card above
        // the placeholder.
        if (DealCards.Count == DealSetNum)
        {
            return false;
        }

        foreach (List<InvisibleCard> Field in Fields)
        {
            if (Field.Count < 3)
            {
                return false;
            }
        }

        return true;
    }

    //移動しない最終防衛ライン用のやつ
    private void GatherCards()
    {

        // The label counts down: the first gather is labelled 5 and the fifth is labelled 1,
        // matching the order in which MakeDeck puts them into the deck.
        string gather = "山札配布 " + (DealSetNum - DealCards.Count) + "回目 ";
        List<InvisibleCard> mountCards = new List<InvisibleCard>();

        foreach (List<InvisibleCard> Field in Fields)
        {
            int end = Field.Count - 1;

            // Takes the top card of columns 0 to 9 in order, so each deal set holds ColumnNum
            // cards.
            mountCards.Add(Field[end]);

            gather += "" + Field[end].suit + "_" + Field[end].rank + ", ";

            Field.RemoveAt(end);
        }

        gather += "\n";
        LogStack.Push(gather);
        DealCardChecker.ShuffleLog log = new DealCardChecker.ShuffleLog();
        log.MoveKind = 1;
        log.FromColumn = -1;
        log.FromCardNum = -1;
        log.ToColumn = -1;
        log.Text = gather;
        checkLog.Push(log);

        DealCards.Add(mountCards);
    }

    private bool IsFinishShuffle()
    {
        if (IsLastSpurt() && IsFieldsReady())
        {
            return true;
        }

        return false;
    }

    private bool IsLastSpurt()
    {
        // True once every suit run has been placed and all five deal sets exist.
        return (0 == RemaingSuits.Count) && (DealSetNum == DealCards.Count);
    }

    //10枚ディールできるように10列、1個多く配置されてるよ
    private bool IsFieldsReady()
    {

        for (int i = 0; i < ColumnNum; i++)
        {
            // The finished counts are 7 entries for columns 0 to 3 and 6 for columns 4 to 9, which
            // leaves 24 + 30 = 54 cards on the table.
            int standardValue = i < 4 ? 6 : 5;

            //Fieldの1個多い部分が計算に入ってないので、プラス1枚余分にいること
            if ((Fields[i].Count) != (standardValue + 1))
            {
                return false;
            }
        }

        return true;
    }

    //全体のintを順に入れたリストを作ってシャッフルして、シャッフル後のリストから順に読んでく
    private Queue<int> GetRandomChooseQueue(int list_count)
    {
        Queue<int> queue = new Queue<int>();

        List<int> list = new List<int>();
        for (int i = 0; i < list_count; i++)
        {
            list.Add(i);
        }

        //シャッフル
        for (int i = 0; i < list.Count; i++)
        {
            int save = list[i];
            // Unity's integer Random.Range excludes its upper bound, so j is always a valid index.
            // A count of 0 gives an empty queue.
            int j = Random.Range(0, list.Count);

            list[i] = list[j];
            list[j] = save;
        }

        foreach (int chosen in list)
        {
            queue.Enqueue(chosen);
        }

        return queue;
    }

    /// <summary>
    /// Face-down cards, which are the placeholders, are left out. The text is kept on LogStack only
    /// when Saved is true.
    /// </summary>
    public void ListLog<T>(List<T> list, string LogHead, bool Saved = false)
    {
        string log = string.Empty;
        foreach (var v in list)
        {
            if (typeof(T) == typeof(InvisibleCard))
            {
                InvisibleCard card = v as InvisibleCard;

                if (!card.isFaceUp)
                {
                    continue;
                }

                log += "" + card.suit + "_" + card.rank + ", ";
            }
            else
            {
                log += "" + v + ", ";
            }

        }

        if (Saved)
        {
            //txtファイルにログ的に保存したい
            LogStack.Push("" + LogHead + " => " + log + "\n");
        }
    }

    private void OutPutLog(string txt)
    {
        System.DateTime dt = System.DateTime.Now;
        // The file name is built from month, day, hour, minute, second and milliseconds. Append is
        // false, so a file with the same name is overwritten.
        string path = "../CardDealer_" + dt.Month.ToString("D2") + dt.Day.ToString("D2") +
            "_" + dt.Hour.ToString("D2") + dt.Minute.ToString("D2") + dt.Second.ToString("D2") + dt.Millisecond.ToString("D2") + ".txt";
        System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false);
        sw.WriteLine(txt);
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// Popping puts the deal sets and final columns, which MakeDeck pushed last, at the start of
    /// the file, followed by the moves from latest to earliest. DeckStream supplies the subfolder
    /// and file name from suitKind and ShuffleCount.
    /// </summary>
    private void OutPutStackLog()
    {
        string txt = string.Empty;
        while (LogStack.Count > 0)
        {
            txt += LogStack.Pop();
        }

        string directory = DeckStream.GetSuitDirectoryName(suitKind);
        string fileName = DeckStream.GetFileName(suitKind, ShuffleCount);
        System.IO.StreamWriter sw = new System.IO.StreamWriter("../SpiderSolitaire/Log/" + directory + "Log_" + fileName, false);
        sw.WriteLine(txt);
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// A card position: the column index into Fields and the row index within that column.
    /// </summary>
    private struct CardInfo
    {
        public int column;
        public int row;
    }
}
