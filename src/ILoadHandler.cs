// 前方宣言が必要だった
public interface ILoadHandler
{
    /// <summary>
    /// Read-only path string for the load.
    /// </summary>
    string path{ get; }

    /// <summary>
    /// Has a setter as well as a getter, so the flag can be changed from outside the implementer.
    /// </summary>
    bool isDone
    {
        get; set;
    }
}
