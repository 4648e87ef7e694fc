/*
 * Undo entry for a card released from a column. It stores the column and suit, and it declares the
 * RememberRelease setter interface. kind is set only by Set, which RecordRelease calls.
 */
using UnityEngine;

// 開放するトランプの置き換えの
public interface RememberRelease
{
    void SetReleaseHistory(ReleaseHistory history);
}

// 開放履歴
public class ReleaseHistory : BaseHistory
{
    public int fromColumn;                // どの列か
    public Suit suit;                     // マーク

    public ReleaseHistory() : base()
    {
    }

    // 初期化
    public void Set(int f_column, Suit suit)
    {
        kind = HistoryKind.Release;
        fromColumn = f_column;
        this.suit = suit;
    }
}
