/*
 * Undo entry for a card move. It holds the source and destination column and row, and it declares
 * the RememberMove setter interface. kind is assigned only in Set, which RecordMove calls right
 * after constructing the entry.
 */
using UnityEngine;

// 置き換えるカードの移動インターフェース
public interface RememberMove
{
    void SetMoveHistory(MoveHistory history);
}

// 移動履歴
public class MoveHistory : BaseHistory
{
    public int fromColumn;                // カードが移動する前の列
    public int fromRow;                   // カードが移動する前の行
    public int toColumn;                  // カードが移動した先の列
    public int toRow;                     // カードが移動した先の行

    public MoveHistory() : base()
    {
    }

    // 初期化
    public void Set(int f_column, int f_row, int t_column, int t_row)
    {
        kind = HistoryKind.Move;
        fromColumn = f_column;
        fromRow = f_row;
        toColumn = t_column;
        toRow = t_row;
    }
}
