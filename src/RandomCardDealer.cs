/*
 * Builds a shuffled deck for a stage: setNum sets of setCardNum cards ranked from 1 upward, with
 * suits chosen by the stage number, stored in CacheDeck together with the stage.
 */
using UnityEngine;

public class RandomCardDealer : CardDealer
{
    public override void SetDeck(int stage_num)
    {
        var tmp_deck = new System.Collections.Generic.List<InvisibleCard>();
        for (int i = 0; i < setNum; i++)
        {
            for (int j = 0; j < setCardNum; j++)
            {
                var card = new InvisibleCard();
                Suit suit;
                // The stage number modulo 3 picks the suit mix; every card in one set shares a
                // suit, which varies with the set index i.
                switch ((SuitKind) (stage_num % 3))
                {
                    case SuitKind.SpadesOnly:
                        suit = Suit.Spades;
                        break;
                    case SuitKind.SpadesAndHearts:
                        suit = (Suit) (i % 2);
                        break;
                    default:
                        suit = (Suit) (i % 4);
                        break;
                }

                card.Init(suit, j + 1, true);
                tmp_deck.Add(card);
            }
        }

        // Each slot swaps with a random slot at or after it, so every order is equally likely.
        for (int i = 0; i < tmp_deck.Count; i++)
        {
            var tmp = tmp_deck[i];
            // Random.Range with int arguments excludes the maximum, so change runs from i to Count
            // - 1.
            int change = Random.Range(i, tmp_deck.Count);
            tmp_deck[i] = tmp_deck[change];
            tmp_deck[change] = tmp;
        }
        LastChooseStage = stage_num;
        CacheDeck = tmp_deck;
    }
}
