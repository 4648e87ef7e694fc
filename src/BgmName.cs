/// <summary>
/// Names the background music tracks; the underlying values run 0 to 2.
/// </summary>
public enum  BgmName : int
{    
    Title,
    InGame,
    Jingle
};
