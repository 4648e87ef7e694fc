using System.Collections.Generic;

/// <summary>
/// スペードのみ13枚×8組
/// </summary>
public class DebugCardDealer : CardDealer
{
    /// <summary>
    /// Eight runs of spades from ace to king make 104 cards, all face up and in order, with no
    /// shuffle.
    /// </summary>
    public override void SetDeck(int stage_num)
    {
        List<InvisibleCard> temp = new List<InvisibleCard>();
        for (int j = 0; j < 4 * 2; j++)
        {
            for (int i = 0; i < 13; i++)
            {
                InvisibleCard card = new InvisibleCard();
                Suit suit = Suit.Spades;

                card.Init(suit, i + 1, true );
                temp.Add(card);
            }
        }

        LastChooseStage = stage_num;
        CacheDeck = temp;
    }
}
