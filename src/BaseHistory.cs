/*
 * Base for undo entries; each subclass stores its own kind, which GetKind returns for
 * ActionHistoryRecorder.
 */
using UnityEngine;

public abstract class BaseHistory
{
    protected HistoryKind kind;

    protected BaseHistory()
    {
    }

    public HistoryKind GetKind()
    {
        return kind;
    }
}
