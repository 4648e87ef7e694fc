//--------------------------------------------------------------------------------------------------
// SEはひとまず特別な事情がないので適当な列挙型で管理して
//　ロード時にその列挙型順でデータを積む形にしてもらう
//--------------------------------------------------------------------------------------------------
public enum SeName : int
{
    /// <summary>
    /// Has the value 0. TutorialScene plays it on the cancel choice and when closing the how-to
    /// panel.
    /// </summary>
    SystemCancel,
    TitleCursor,
    TitleDecide,
    LevelCursor,
    LevelStart,
    LevelClear,
    HowtoScroll,
    OptionCursor,
    OptionTab,
    OptionChange,
    OptionThemeDecide,
    GameStartDeal,
    GameDeckSet,
    GameCursorHorizontal,
    GameCursorVertical,
    GameCardSelect,
    GameNgAlert,
    GameCursorSelectedVertical,
    GameCardPut,
    GameCardTurn,
    GameDealCard,
    GameCardPutComplete,
    GameCardMoveComplete,
    GameCardRemoveComplete,
    ClearLogoAndTrumpOpen,
    /// <summary>
    /// Has the value 25 as the last entry. Inserting an entry above it shifts every later value,
    /// which breaks the load order the header comment depends on.
    /// </summary>
    GemeCursorSelectedHorizontal,
}
