/*
 * Replays a stack of shuffle-log entries against a copy of a deck laid out on ten simulated
 * columns and reports whether every step obeys the rules. CheckDealCard copies the deck, deals the
 * opening layout with PrepareColumns, then pops entries one at a time and stops at the first that
 * fails. PlaybackLog sends each entry to the move, deal or remove handler by MoveKind. Those
 * handlers change columns and CheckTarget in place and turn newly exposed cards face up. LogNum
 * and RemoveNum are not reset in CheckDealCard, and RemoveNum affects how RemoveCard judges
 * face-down cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DealCardChecker
{
    /// <summary>
    /// MoveKind 0 is a move, 1 a deal and 2 a removal. FromCardNum counts cards taken from the end
    /// of FromColumn; a removal uses only ToColumn; Text is printed only when a check fails.
    /// </summary>
    public struct ShuffleLog
    {
        public int MoveKind;
        public int FromColumn;
        public int FromCardNum;
        public int ToColumn;
        public string Text;
    }

    public const int columnNum = 10;                                    // 列の数を格納する

    int LogNum;
    int RemoveNum;
    /// <summary>
    /// In each list, index 0 is the deepest card and the last element is the exposed card.
    /// </summary>
    List<InvisibleCard>[] columns = new List<InvisibleCard>[columnNum]; // 仮の場
    List<InvisibleCard> CheckTarget;                                    // 仮の山札
    Stack<ShuffleLog> LogStack;                                         // シャッフルログ

    public DealCardChecker () { }

    public bool CheckDealCard(List<InvisibleCard> target, Stack<ShuffleLog> log_stack)
    {
        // New InvisibleCard objects are made, so face flips and removals during replay do not
        // touch the caller's cards.
        CheckTarget = new List<InvisibleCard>();
        foreach (InvisibleCard card in target)
        {
            InvisibleCard new_card = new InvisibleCard();
            new_card.suit = card.suit;
            new_card.rank = card.rank;
            new_card.isFaceUp = card.isFaceUp;
            CheckTarget.Add(new_card);
        }

        // The caller's stack is used directly, so every entry popped here is gone from it
        // afterwards.
        LogStack = log_stack;

        PrepareColumns();

        bool result = true;
        // An empty stack returns true; otherwise the loop ends at the first entry that fails.
        while (LogStack.Count > 0 && result)
        {
            LogNum++;
            ShuffleLog new_log = LogStack.Pop();
            result = PlaybackLog(new_log);
        }

        return result;
    }

    void LogColumns()
    {
        Debug.Log("ログ再生前の場");
        for (int i = 0; i < columns.Length; i++)
        {
            string log = "" + i + "行目  ";
            foreach (InvisibleCard card in columns[i])
            {
                log += "" + card.suit + "_" + card.rank + "_" + (card.isFaceUp ? "表" : "裏") + ", ";
            }
            Debug.Log(log);
        }
    }

    /// <summary>
    /// 始めに仮の場にカードを配置する
    /// </summary>
    void PrepareColumns()
    {
        for (int i = 0; i < columnNum; i++)
        {
            // Columns 0 to 3 take 6 cards and columns 4 to 9 take 5, so 4×6 + 6×5 = 54 cards come
            // off the front of CheckTarget. Only the last card of each column is face up.
            int cardNum = i < 4 ? 6 : 5;
            columns[i] = new List<InvisibleCard>();
            for (int j = 0; j < cardNum; j++)
            {
                InvisibleCard card = CheckTarget[0];
                CheckTarget.RemoveAt(0);
                card.isFaceUp = j < cardNum - 1 ? false : true;
                columns[i].Add(card);
            }
        }
    }

    /// <summary>
    /// ログの再生をする
    /// 移動や配り、削除をする
    /// ルールに則っていないならfalseを返す
    /// </summary>
    /// <param name="log">シャッフルログ</param>
    bool PlaybackLog(ShuffleLog log)
    {
        switch (log.MoveKind)
        {
            case 0:// Move
                return MoveCard(log);
            case 1:// Deal
                return DealCard(log);
            case 2:// Remove
                return RemoveCard(log);
        }

        // Any MoveKind other than 0, 1 or 2 falls through to here and fails the replay.
        Debug.Log("来てないはず");
        return false;
    }

    /// <summary>
    /// 遅配分を配れるか、ただし遅配分はskipされてる
    /// ルール違反ならfalse
    /// </summary>
    /// <param name="log">シャッフルログ</param>
    bool DealCard(ShuffleLog log)
    {
        for (int i = 0; i < columnNum; i++)
        {
            // Every column must be non-empty before a deal. Columns before an empty one have
            // already received a card when false is returned, but replay stops anyway.
            if (columns[i].Count < 1)
            {
                Debug.Log("山札の配布時に空の列がある");
                Debug.Log("LogNumber" + LogNum);
                return false;
            }
            // Each of the ten columns gets the next card from the front of CheckTarget, face up.
            InvisibleCard card = CheckTarget[0];
            card.isFaceUp = true;
            columns[i].Add(card);
            CheckTarget.RemoveAt(0);
        }
        return true;
    }

    /// <summary>
    /// 上から該当する枚数を移動させる
    /// 開いていないカードや連番じゃないカードが含まれていた場合、falseを返す
    /// </summary>
    /// <param name="log">シャッフルログ</param>
    bool MoveCard(ShuffleLog log)
    {
        int fromColumn = log.FromColumn, fromCardNum = log.FromCardNum, toColumn = log.ToColumn;

        if (!CheckMoveCard(log))//移動元の下のカードから順に調べていく
        {
            return false;
        }

        if (!CheckMoveCardDest(fromColumn, fromCardNum, toColumn))
        {
            return false;
        }

        List<InvisibleCard> newColumn = new List<InvisibleCard>();

        // Copies the last FromCardNum cards in order. For example, a count of 8 and FromCardNum 3
        // takes indices 5, 6 and 7 and appends them to the target in the same order.
        for (int i = columns[fromColumn].Count - log.FromCardNum; i < columns[fromColumn].Count; i++)
        {
            newColumn.Add(columns[fromColumn][i]);
        }

        columns[toColumn].AddRange(newColumn);
        columns[fromColumn].RemoveRange(columns[fromColumn].Count - log.FromCardNum, newColumn.Count);

        // If the source still has cards and its new last card is face down, that card is turned
        // face up.
        if(columns[fromColumn].Count > 0)
        {
            if (columns[fromColumn][columns[fromColumn].Count - 1].isFaceUp == false)
            {
                columns[fromColumn][columns[fromColumn].Count - 1].isFaceUp = true;
            }
        }

        return true;
    }

    bool CheckMoveCard(ShuffleLog log)
    {
        int fromColumn = log.FromColumn, fromCardNum = log.FromCardNum;
        
        // Index of the top card of the moving run.
        int fromMoveCardRow = columns[fromColumn].Count - fromCardNum;

        // A single face-up card passes without the pair checks.
        if(columns[fromColumn].Count - 1 == fromMoveCardRow)
        {
            if (columns[fromColumn][fromMoveCardRow].isFaceUp)
            {
                return true;
            }
        }

        // Each adjacent pair in the run must have a face-up lower card of the same suit, one rank
        // higher. For example, ranks 7, 6, 5 at indices 4 to 6 pass because 7 = 6 + 1 and 6 = 5 +
        // 1.
        for (int i = fromMoveCardRow + 1; i < columns[fromColumn].Count; i++)
        {
            InvisibleCard target = columns[fromColumn][i];
            InvisibleCard under = columns[fromColumn][i - 1];
            if (!under.isFaceUp)
            {
                Debug.Log("裏向きのカードが含まれている");
                Debug.Log("LogNumber" + LogNum);
                Debug.Log("from_column = " + fromColumn + " from_row = " + fromMoveCardRow + "  " + columns[fromColumn][fromMoveCardRow].suit
                    + "_" + columns[fromColumn][fromMoveCardRow].rank + "_" + (columns[fromColumn][fromMoveCardRow].isFaceUp ? "表" : "裏"));
                return false;
            }
            if (under.suit != target.suit)
            {
                Debug.Log("スート違いが含まれている");
                Debug.Log("LogNumber" + LogNum);
                Debug.Log(log.Text);
                return false;
            }
            if (under.rank != target.rank + 1)
            {
                Debug.Log("連番じゃないカードが含まれている");
                Debug.Log("LogNumber" + LogNum);
                Debug.Log(log.Text);
                return false;
            }
        }

        return true;
    }

    bool CheckMoveCardDest(int from_column, int from_card_num, int to_column)
    {
        // An empty column accepts any run.
        if(columns[to_column].Count == 0)// 空の列だったら、移動OK
        {
            Debug.Log("to column count = 0");
            return true;
        }

        int toLastCardRow = columns[to_column].Count - 1;
        int fromMoveCardTopRow = columns[from_column].Count - from_card_num;
        
        // The run's top card must be exactly one rank below the target's last card; suits are not
        // compared. For example, a target ending in 9 accepts only a run starting at 8.
        bool result = columns[from_column][fromMoveCardTopRow].rank == columns[to_column][toLastCardRow].rank - 1;

        if (!result)
        {
            Debug.Log("from row " + fromMoveCardTopRow + "  column = " + from_column + "  rank " + columns[from_column][fromMoveCardTopRow].rank);
            Debug.Log("to row   " + toLastCardRow + "  column = " + to_column + "  rank " + columns[to_column][toLastCardRow].rank);
        }

        return result;
    }

    /// <summary>
    /// カードの削除箇所
    /// 破綻してないかを見る
    /// それにかかわらず13個目を削除する
    /// </summary>
    bool RemoveCard(ShuffleLog log)
    {
        // Counted before any check, so failed removals also count toward the RemoveNum > 6
        // threshold.
        RemoveNum++;
        int columnLastRow = columns[log.ToColumn].Count - 1;
        // The target column needs at least 13 cards and must end with rank 1.
        if (columns[log.ToColumn].Count < 13)
        {
            Debug.Log("RemoveCard 13枚無い");
            return false;
        }
        if (columns[log.ToColumn][columnLastRow].rank != 1)
        {
            Debug.Log("RemoveCard 1番下が1じゃない => " + columns[log.ToColumn][columnLastRow].rank);
            return false;
        }

        bool result = true;
        // Walks upward from the last card. A rank or suit break marks the result false but does
        // not stop the walk. Face-down lower cards are tolerated only once RemoveNum exceeds 6.
        for (int i = columnLastRow; i > 0; i--)
        {
            InvisibleCard target = columns[log.ToColumn][i];
            InvisibleCard under  = columns[log.ToColumn][i - 1];
            if(target.rank != under.rank - 1)
            {
                result = false;
            }
            if(target.suit != under.suit)
            {
                result = false;
            }

            if (!under.isFaceUp && RemoveNum > 6)
            {
                //resultを変更しない
            }
            else if(!under.isFaceUp)
            {
                result = false;
            }

            // Stops at the first rank 13 and removes the last 13 cards whether or not the checks
            // passed. For example, with 15 cards ending in K through A at indices 2 to 14, the K
            // is found at i = 3 and indices 2 to 14 are removed.
            if(under.rank == 13)
            {
                columns[log.ToColumn].RemoveRange(columns[log.ToColumn].Count - 13, 13);
                break;
            }
        }

        // The newly exposed card is turned face up only when the removal was valid.
        if (result && columns[log.ToColumn].Count > 0)
        {
            columns[log.ToColumn][columns[log.ToColumn].Count - 1].isFaceUp = true;
        }

        return result;
    }
}
