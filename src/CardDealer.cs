/*
 * Keeps one static cached deck that all dealers share, which subclasses fill through SetDeck for a
 * stage number. GetDeck hands callers a card-by-card copy of that cache, and the last chosen stage
 * is also kept statically and read through GetLastChooseStage.
 */
using System.Collections.Generic;

public abstract class CardDealer
{
    /**
     * @brief ゲームで使うスートの種類
     */
    public enum SuitKind
    {
        SpadesOnly = 0,     /**< スペードのみ */
        SpadesAndHearts = 1,    /**< スペードとハート */
        AllSuits = 2,       /**< 全てのスート */
    }

    /// <summary>
    /// Equals setNum times setCardNum: 8 sets of 13 ranks make 104 cards.
    /// </summary>
    protected const int deckNum = 104;  /**< デッキのカードの総枚数 */
    protected const int setNum = 8;     /**< 1~13のカードのセット数 */
    protected const int setCardNum = 13;    /**< 1セットのカードの枚数 */
    /// <summary>
    /// Starts at -1, and being static it is shared by every dealer instance.
    /// </summary>
    protected static int LastChooseStage = -1;  /**< 前回遊んだステージ */
    protected static List<InvisibleCard> CacheDeck; /**< キャッシュのデッキを保持する変数 */

    protected CardDealer()
    {
    }

    //! カードデッキを設定する関数
    public abstract void SetDeck(int stage_num);
    
    //! 現在のデッキを取得する関数
    public List<InvisibleCard> GetDeck()
    {
        List<InvisibleCard> cards = null;
        // Before any deck is cached, the method returns null rather than an empty list.
        if (CacheDeck != null)
        {
            cards = new List<InvisibleCard>();
            foreach (var card in CacheDeck) {
                var copy_card = new InvisibleCard();
                copy_card.Init(card.suit, card.rank, card.isFaceUp);
                cards.Add(copy_card);   // キャッシュを変更させないため別のインスタンスを用意する
            }
        }
        return cards;
    }

    //! 前回選択したステージを取得する関数
    public static int GetLastChooseStage()
    {
        return LastChooseStage;
    }
}
