using UnityEngine;

/// <summary>
/// 見えないカードの情報
/// </summary>
public class InvisibleCard
{
    // Card visual info
    public Suit suit;
    public int rank;
    public int hash;
    public bool isFaceUp;
    /// <summary>
    /// Shared across all instances and never reset here, so hashes keep rising for the whole run.
    /// </summary>
    public static int static_hash = 0;
    
    public InvisibleCard()
    {
        // Unique id based on card construction order instead of a random value,
        // so the same starting deck gives the same hash for individual cards.
        hash = static_hash;
        static_hash++;
    }

    public void Init(Suit suit, int rank, bool is_face_up)
    {
        this.suit = suit;
        this.rank = rank;
        this.isFaceUp = is_face_up;
    }
}
