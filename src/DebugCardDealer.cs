/*
 * Fills CacheDeck with setNum runs of Spades, each ranked 1 to setCardNum in ascending order, all
 * face up, and records stage_num as LastChooseStage.
 */
using System.Collections.Generic;

/// <summary>
/// スペードのみ13枚×8組
/// </summary>
public class DebugCardDealer : CardDealer
{
    public override void SetDeck(int stage_num)
    {
        List<InvisibleCard> deck = new List<InvisibleCard>();
        for (int j = 0; j < setNum; j++)
        {
            for (int i = 0; i < setCardNum; i++)
            {
                InvisibleCard card = new InvisibleCard();
                card.Init(Suit.Spades, i + 1, true );
                deck.Add(card);
            }
        }

        LastChooseStage = stage_num;
        CacheDeck = deck;
    }
}
