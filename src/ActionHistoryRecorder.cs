/*
 * Keeps an undo stack of BaseHistory entries. The Record methods push typed entries in play order,
 * and GetRecord pops one whole undo step. A step ends at the newest entry that is neither Release
 * nor Turn, so those entries are undone together with the move or deal beneath them. GetRecord
 * indexes the list without a count check, so callers test IsExistRecord first.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHistoryRecorder
{
    private List<BaseHistory> historyRecord;  // 履歴を保存するリスト

    public ActionHistoryRecorder()
    {
        historyRecord = new List<BaseHistory>();
    }

    // 履歴の記録をする
    public void RecordMove(int f_column, int f_row, int t_column, int t_row)
    {
        MoveHistory history = new MoveHistory();
        history.Set(f_column, f_row, t_column, t_row);
        historyRecord.Add(history);
    }

    public void RecordDeal()
    {
        var info = new DealHistory();
        historyRecord.Add(info);
    }

    public void RecordRelease(int f_column, Suit suit)
    {
        ReleaseHistory history = new ReleaseHistory();
        history.Set(f_column, suit);
        historyRecord.Add(history);
    }

    public void RecordTurn(int column, int row)
    {
        TurnHistory history = new TurnHistory();
        history.Set(column, row);
        historyRecord.Add(history);
    }

    /// <summary>
    /// Pops newest-first into ret until the entry just appended is neither Release nor Turn.
    /// Example: stack Move, Turn, Release yields ret Release, Turn, Move. A Release or Turn with no
    /// such entry below it drives the index to -1 and throws.
    /// </summary>
    public void GetRecord(List<BaseHistory> ret)
    {
        ret.Add(historyRecord[historyRecord.Count - 1]);
        historyRecord.RemoveAt(historyRecord.Count - 1);

        while (ret[ret.Count - 1].GetKind() == HistoryKind.Release
            || ret[ret.Count - 1].GetKind() == HistoryKind.Turn)
        {
            ret.Add(historyRecord[historyRecord.Count - 1]);
            historyRecord.RemoveAt(historyRecord.Count - 1);
        }
    }

    public bool IsExistRecord()
    {
        return !(historyRecord.Count == 0);
    }
}
