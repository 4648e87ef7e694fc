/*
 * Names the four card suits in the order Spades, Hearts, Diamonds, Clubs.
 */
using UnityEngine;

public enum Suit
{
    Spades,   // ♠
    Hearts,   // ♥
    Diamonds, // ♦
    Clubs     // ♣
}
