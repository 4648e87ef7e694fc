using UnityEngine;

public class CardSprites : ScriptableObject
{
    public Sprite[] heart;

    public Sprite[] dia;

    public Sprite[] spade;

    public Sprite[] club;

    public Sprite reversed;

    /// <summary>
    /// Rank is 1-based, so rank 1 reads element 0. A rank above the array length returns null; rank
    /// 0 or below is not guarded and throws.
    /// </summary>
    public Sprite Get(Suit suit, int rank)
    {
        Sprite[] array = null;
        switch (suit)
        {
            case Suit.Clubs:
                array = club;
                break;
            case Suit.Diamonds:
                array = dia;
                break;
            case Suit.Spades:
                array = spade;
                break;
            // Any suit other than clubs, diamonds or spades falls back to the heart sprites.
            default:
                array = heart;
                break;
        }
        if (rank - 1 < array.Length)
        {
            return array[rank - 1];
        }
        return null;
    }
}
