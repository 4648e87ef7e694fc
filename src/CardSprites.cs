/*
 * Maps a suit and a 1-based rank to a sprite from one of four per-suit arrays; any suit other than
 * clubs, diamonds or spades uses the heart array.
 */
using UnityEngine;

public class CardSprites : ScriptableObject
{
    public Sprite[] heart;

    public Sprite[] dia;

    public Sprite[] spade;

    public Sprite[] club;

    public Sprite reversed;

    public Sprite Get(Suit suit, int rank)
    {
        Sprite[] sprites = null;
        switch (suit)
        {
            case Suit.Clubs:
                sprites = club;
                break;
            case Suit.Diamonds:
                sprites = dia;
                break;
            case Suit.Spades:
                sprites = spade;
                break;
            default:
                sprites = heart;
                break;
        }
        // Rank 1 reads index 0; a rank past the array's length returns null instead of throwing.
        if (rank - 1 < sprites.Length)
        {
            return sprites[rank - 1];
        }
        return null;
    }
}
