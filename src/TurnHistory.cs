/*
 * Undo entry for a card whose face-up or face-down side changed at a column and row. GetRecord
 * undoes it together with the entry beneath it, and kind is set only in Set.
 */
using UnityEngine;

// 表裏を置き換え先のトランプの置き換えのインターフェース
public interface RememberTurn
{
    void SetTurnHistory(TurnHistory history);
}

// 表裏履歴
public class TurnHistory : BaseHistory
{
    public int column;                    // どの列の
    public int row;                       // 何番目か

    public TurnHistory() : base()
    {
    }

    // 初期化
    public void Set(int c , int r)
    {
        kind = HistoryKind.Turn;
        column = c;
        row = r;
    }
}
