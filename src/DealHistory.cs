/*
 * Undo entry for a deal. It carries no data, only the Deal kind set in its constructor.
 */
using UnityEngine;

// 配布の置き換えのインターフェース
public interface RememberDeal
{
    void SetDealHistory(DealHistory history);
}

//デェール履歴
public class DealHistory : BaseHistory
{
    public DealHistory() : base()
    {
        kind = HistoryKind.Deal;
    }
}
