/*
 * Names the four kinds of move history entry: Move, Deal, Release and Turn.
 */
using UnityEngine;

public enum HistoryKind
{
    Move,
    Deal,
    Release,
    Turn
}
