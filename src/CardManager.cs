using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The board of the GamePlay scene: ten columns, the stock and the released runs. It deals the
/// cached stage deck, carries out the cursor's picks, drops, deals, undos and hints, and starts
/// the clear.
/// </summary>
public class CardManager : MonoBehaviour
{
    private const int ColumnNum = 10;
    private const int SuitCardNum = 13;         // cards in a run, K to A
    private const int ClearReleaseNum = 8;      // released runs that clear the stage
    private const int StageNum = 100;
    private const int FaceDownInterval = 15;
    private const int FaceUpInterval = 56;
    /// <summary>
    /// Layout position of the stock, the same as the deck the Tutorial scene shows.
    /// </summary>
    private const int DeckX = 1717;
    private const int DeckY = 940;
    private const int ReleasedX = 123;
    private const int ReleasedInterval = 40;
    private const int HeldSortingOrder = 1000;
    private const int ReleasedSortingOrder = 500;
    private const float CardMoveDuration = 0.25f;
    /// <summary>
    /// A released run waits until the cards dealt or dropped onto it have arrived.
    /// </summary>
    private const float ReleaseDelay = 0.3f;
    private const float OpeningDealInterval = 0.02f;
    private const int MoveScore = -1;
    private const int ReleaseScore = 100;
    private const int SecondThemeClearNum = 10;
    private const int ThirdThemeClearNum = 30;

    [SerializeField]
    private Cursor cursor;
    [SerializeField]
    private GameDisplay gameDisplay;
    [SerializeField]
    private ClearAnimation clearAnimation;

    /// <summary>
    /// A run is held by the cursor.
    /// </summary>
    public bool isSelected
    {
        get { return this.selectedDummys.Count > 0; }
    }
    /// <summary>
    /// Cards are moving; the cursor takes no input until they stop. It stays true after the clear.
    /// </summary>
    public bool isCardAction
    {
        get { return this.cardActionCount > 0 || this.releasedRuns.Count == ClearReleaseNum; }
    }
    public bool isFinishClearAnimation
    {
        get { return this.clearAnimation.FinishAllAnimation; }
    }
    /// <summary>
    /// Copies of the held cards, children of the cursor. The held cards themselves stay in their
    /// column, hidden.
    /// </summary>
    public List<Card> selectedDummys { get; private set; } = new List<Card>();

    private List<Card>[] columns = new List<Card>[ColumnNum];
    private List<Card> stock = new List<Card>();                    // dealt from the front
    private List<List<Card>> releasedRuns = new List<List<Card>>(); // each run starts with its king
    private ActionHistoryRecorder recorder = new ActionHistoryRecorder();
    private CardSprites cardSprites;
    private Card cardPrefab;
    private GameObject dummyCardPrefab;
    private SoundManager soundManager;
    private GameObject hintMarker;
    private int selectedColumn;
    private int selectedRow;
    private int cardActionCount = 0;
    private bool isUsedHint = false;
    private bool isUsedRedo = false;

    /// <summary>
    /// Builds the board from the cached deck, so that it exists when Cursor.Start reads it. All
    /// cards start on the stock; Start deals the columns out.
    /// </summary>
    void Awake()
    {
        int theme = SavedataManager.GetSavedataManager().GetTheme();
        this.cardSprites = AssetLoader.Load<CardSprites>("set_" + theme + "/CardSet_" + theme);
        this.cardPrefab = AssetLoader.Load<Card>("ingame/Card");
        this.dummyCardPrefab = AssetLoader.Load<GameObject>("ingame/DummyCard");

        CardDealer dealer = new LevelCardDealer();
        List<InvisibleCard> deck = dealer.GetDeck();
        if (deck == null)
        {
            // Opened without a stage being chosen (LoadSceneTest): the last selected stage.
            dealer.SetDeck(SavedataManager.GetSavedataManager().GetLastSelectStage());
            deck = dealer.GetDeck();
        }
        foreach (InvisibleCard data in deck)
        {
            // Deck files load face up; every card starts face down on the stock.
            Card card = Instantiate(this.cardPrefab);
            card.Init(data.suit, data.rank, false, this.cardSprites);
            card.SetPosition(DeckX, DeckY);
            this.stock.Add(card);
        }

        for (int column = 0; column < ColumnNum; column++)
        {
            // As DealCardChecker.PrepareColumns: 6 cards in columns 0-3, 5 in the others, only
            // the last one face up.
            int cardNum = column < 4 ? 6 : 5;
            this.columns[column] = this.stock.GetRange(0, cardNum);
            this.stock.RemoveRange(0, cardNum);
            this.columns[column][cardNum - 1].SetFaceUp(true);

            // Empty-slot marks, where the Tutorial scene left them.
            GameObject slot = Instantiate(this.dummyCardPrefab);
            slot.name = "Dummy_" + column;
            Vector3 position = this.GetDummyPosition(column);
            slot.transform.position = new Vector3(position.x, -position.y, 0.0f);
        }
    }

    void Start()
    {
        this.soundManager = SoundManager.GetSoundManager();
        this.soundManager.PlayBgmIfNeed(BgmName.InGame);
        this.soundManager.PlaySe(SeName.GameDeckSet);
        this.soundManager.PlayFirstDealSe();

        // The opening deal, one card after another, row by row.
        for (int column = 0; column < ColumnNum; column++)
        {
            List<Card> cards = this.columns[column];
            for (int row = 0; row < cards.Count; row++)
            {
                this.AddCardAction(cards[row].SetPositionWithAnima(column, row, cards)
                    .SetDelay((row * ColumnNum + column) * OpeningDealInterval));
            }
        }
        this.gameDisplay.StartTimeCount();
    }

    /// <summary>
    /// The gap below a card in a column; it depends only on whether the card is face up.
    /// </summary>
    public static int GetCardInterval(List<Card> cards, bool isFaceUp, bool isFirst)
    {
        return isFaceUp ? FaceUpInterval : FaceDownInterval;
    }

    /// <summary>
    /// The card at the cell, or null above the column (row -1) and below its last card.
    /// </summary>
    public Card GetCard(int column, int row)
    {
        List<Card> cards = this.columns[column];
        return (row >= 0 && row < cards.Count) ? cards[row] : null;
    }

    /// <summary>
    /// Layout position of an empty column.
    /// </summary>
    public Vector3 GetDummyPosition(int column)
    {
        return new Vector3(this.cardPrefab.CalcPositionX(column), this.cardPrefab.CalcPositionY(0, this.columns[column]));
    }

    /// <summary>
    /// The last row, -1 for an empty column. On the column a held run came from, the held cards
    /// are left out.
    /// </summary>
    public int GetMaxRowNum(int column)
    {
        if (this.isSelected && column == this.selectedColumn)
        {
            return this.selectedRow - 1;
        }
        return this.columns[column].Count - 1;
    }

    /// <summary>
    /// The last row including held cards.
    /// </summary>
    public int GetMaxRowNumForSelectColumnCards(int column)
    {
        return this.columns[column].Count - 1;
    }

    /// <summary>
    /// The first face-up row, -1 for an empty column.
    /// </summary>
    public int GetMinRowNumWithoutFaceDown(int column)
    {
        List<Card> cards = this.columns[column];
        for (int row = 0; row < cards.Count; row++)
        {
            if (cards[row].IsFaceUp())
            {
                return row;
            }
        }
        return -1;
    }

    /// <summary>
    /// The top row of the run at the column's foot that can be picked up: face up, one suit, each
    /// card one rank lower than the one above. -1 for an empty column. Held cards count.
    /// </summary>
    public int GetSelectableRowNumber(int column)
    {
        List<Card> cards = this.columns[column];
        int row = cards.Count - 1;
        while (row > 0
            && cards[row - 1].IsFaceUp()
            && cards[row - 1].suit == cards[row].suit
            && cards[row - 1].rank == cards[row].rank + 1)
        {
            row--;
        }
        return row;
    }

    public int GetSelectedColumn()
    {
        return this.selectedColumn;
    }

    /// <summary>
    /// The held run may go on an empty column or on a card one rank higher of any suit. It may
    /// always go back on the column it came from.
    /// </summary>
    public bool isMoveable(int column)
    {
        List<Card> cards = this.columns[column];
        return column == this.selectedColumn
            || cards.Count == 0
            || cards[cards.Count - 1].rank == this.columns[this.selectedColumn][this.selectedRow].rank + 1;
    }

    /// <summary>
    /// With nothing held, picks up the run from the cell to the foot; with a run held, drops it on
    /// the column (on its own column, puts it back).
    /// </summary>
    public void OnSelectButtonDown(int column, int row)
    {
        if (!this.isSelected)
        {
            // Row -1 is the empty spot above a column; the cursor plays the NG sound for it.
            if (row < 0)
            {
                return;
            }
            if (row < this.GetSelectableRowNumber(column))
            {
                this.soundManager.PlaySe(SeName.GameNgAlert);
                return;
            }
            this.SelectCards(column, row);
            this.soundManager.PlaySe(SeName.GameCardSelect);
            // The cursor points below the card above the run, where the run was.
            this.cursor.ChangePosition(column, row - 1);
            return;
        }

        if (column == this.selectedColumn)
        {
            this.OnCancelButtonDown();
            return;
        }
        if (!this.isMoveable(column))
        {
            this.soundManager.PlaySe(SeName.GameNgAlert);
            return;
        }
        this.MoveSelectedCards(column);
    }

    /// <summary>
    /// Puts the held run back and the cursor back on its top card.
    /// </summary>
    public void OnCancelButtonDown()
    {
        int column = this.selectedColumn;
        int row = this.selectedRow;
        int cursorColumn = this.cursor.GetColumn();
        Vector3 oldPointerPos = this.cursor.GetComponentInChildren<CursorAnimation>().GetPointerPos();

        this.ReturnSelectedCards(true);
        this.soundManager.PlaySe(SeName.GameCardPut);

        List<Card> cards = this.columns[column];
        this.cursor.ChangePositionForCancel(column, row);
        this.cursor.transform.position = new Vector3(cards[row].CalcPositionX(column), -cards[row].CalcPositionY(row, cards));
        // Given the column the cursor was on, the hand glides back from another column and
        // changes at once when it was already over this one.
        this.cursor.SetCursorAnimationForCancel(oldPointerPos, cursorColumn);
    }

    /// <summary>
    /// Picks up the run from the row to the foot of the column the held cards came from.
    /// </summary>
    public void ReSelectForSelectColumnMove(int column, int row)
    {
        this.SelectCards(column, row);
    }

    /// <summary>
    /// Returns the held cards without a sound or animation, before a re-grab.
    /// </summary>
    public void CancelCardForSelectColumnCards()
    {
        this.ReturnSelectedCards(false);
    }

    /// <summary>
    /// Gives the layout y of the card under the cursor, which is where the card ends up even
    /// while it is still moving. Left at 0 for an empty cell.
    /// </summary>
    public void ConfirmationWithCursorPosition(int column, int row, ref float y)
    {
        Card card = this.GetCard(column, row);
        if (card != null)
        {
            y = -card.CalcPositionY(row, this.columns[column]);
        }
    }

    /// <summary>
    /// Moves every card of the column back to its layout position.
    /// </summary>
    public void SetColumnCardsPositionWithAnima(int column)
    {
        List<Card> cards = this.columns[column];
        for (int row = 0; row < cards.Count; row++)
        {
            cards[row].SetPositionWithAnima(column, row, cards);
        }
    }

    /// <summary>
    /// The stock can be dealt while it lasts and no column is empty.
    /// </summary>
    public bool CanDealCard()
    {
        if (this.stock.Count == 0)
        {
            return false;
        }
        foreach (List<Card> cards in this.columns)
        {
            if (cards.Count == 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Deals one card face up on each column. Returns false (NG sound) when it is refused.
    /// </summary>
    public bool DealCardFromDeck()
    {
        if (!this.CanDealCard())
        {
            this.soundManager.PlaySe(SeName.GameNgAlert);
            return false;
        }

        for (int column = 0; column < ColumnNum; column++)
        {
            Card card = this.stock[0];
            this.stock.RemoveAt(0);
            card.SetFaceUp(true);
            this.AddCard(column, card, true);
        }
        this.recorder.RecordDeal();
        this.gameDisplay.AddScore(MoveScore);
        this.soundManager.PlaySe(SeName.GameDealCard);
        this.StartCoroutine(this.ReleaseAfterCursorAction(false));
        return true;
    }

    public bool CanRedoAction()
    {
        return this.recorder.IsExistRecord();
    }

    /// <summary>
    /// Undoes the last move or deal together with the releases and turns it caused.
    /// </summary>
    public void RedoAction()
    {
        if (!this.CanRedoAction())
        {
            this.soundManager.PlaySe(SeName.GameNgAlert);
            return;
        }

        // Newest first: turns and releases before the move or deal that caused them.
        List<BaseHistory> records = new List<BaseHistory>();
        this.recorder.GetRecord(records);
        foreach (BaseHistory record in records)
        {
            switch (record.GetKind())
            {
                case HistoryKind.Turn:
                    TurnHistory turn = (TurnHistory)record;
                    this.columns[turn.column][turn.row].SetFaceUp(false);
                    break;
                case HistoryKind.Release:
                    ReleaseHistory release = (ReleaseHistory)record;
                    foreach (Card card in this.releasedRuns[this.releasedRuns.Count - 1])
                    {
                        this.AddCard(release.fromColumn, card, true);
                    }
                    this.releasedRuns.RemoveAt(this.releasedRuns.Count - 1);
                    this.gameDisplay.AddScore(-ReleaseScore);
                    break;
                case HistoryKind.Move:
                    MoveHistory move = (MoveHistory)record;
                    foreach (Card card in this.TakeCards(move.toColumn, move.toRow))
                    {
                        this.AddCard(move.fromColumn, card, true);
                    }
                    break;
                case HistoryKind.Deal:
                    for (int column = ColumnNum - 1; column >= 0; column--)
                    {
                        Card dealt = this.TakeCards(column, this.columns[column].Count - 1)[0];
                        dealt.SetFaceUp(false);
                        this.stock.Insert(0, dealt);
                        this.AddCardAction(dealt.transform.DOMove(new Vector3(DeckX, -DeckY, -1.0f), CardMoveDuration));
                    }
                    break;
            }
        }
        this.isUsedRedo = true;
        this.gameDisplay.AddScore(MoveScore);
        this.soundManager.PlaySe(SeName.GameCardMoveComplete);

        this.cursor.CorrectCursorAfterRemoveCard();
        this.StartCoroutine(this.ChangeCursorPositionAfterCardAction());
    }

    public bool CanShowHint(int column, int row)
    {
        return this.GetHintColumn(column, row) >= 0;
    }

    /// <summary>
    /// Marks where the run under the cursor can go. Returns false (NG sound) when it can go
    /// nowhere.
    /// </summary>
    public bool ShowHint(int column, int row)
    {
        int hintColumn = this.GetHintColumn(column, row);
        if (hintColumn < 0)
        {
            this.soundManager.PlaySe(SeName.GameNgAlert);
            return false;
        }

        List<Card> cards = this.columns[hintColumn];
        Card card = this.columns[column][row];
        // The other hint key shows the hint again while a mark is up: the mark is replaced.
        this.CancelHint();
        this.hintMarker = Instantiate(this.dummyCardPrefab);
        this.hintMarker.name = "Hint";
        this.hintMarker.transform.position = new Vector3(card.CalcPositionX(hintColumn), -card.CalcPositionY(cards.Count, cards), -1.0f);
        this.hintMarker.GetComponent<SpriteRenderer>().sortingOrder = (cards.Count + 1) * 10;
        this.isUsedHint = true;
        return true;
    }

    public void CancelHint()
    {
        Destroy(this.hintMarker);
    }

    /// <summary>
    /// A column the run from the cell to the foot can move to: first one whose foot is one rank
    /// higher, else an empty one (unless the run is the whole column). -1 if none.
    /// </summary>
    private int GetHintColumn(int column, int row)
    {
        Card card = this.GetCard(column, row);
        if (card == null || row < this.GetSelectableRowNumber(column))
        {
            return -1;
        }

        int emptyColumn = -1;
        for (int i = 1; i < ColumnNum; i++)
        {
            int hintColumn = (column + i) % ColumnNum;
            List<Card> cards = this.columns[hintColumn];
            if (cards.Count == 0)
            {
                if (emptyColumn < 0 && row > 0)
                {
                    emptyColumn = hintColumn;
                }
            }
            else if (cards[cards.Count - 1].rank == card.rank + 1)
            {
                return hintColumn;
            }
        }
        return emptyColumn;
    }

    /// <summary>
    /// Holds the run from the row to the foot: the cards are hidden, and copies of them follow
    /// the cursor.
    /// </summary>
    private void SelectCards(int column, int row)
    {
        this.selectedColumn = column;
        this.selectedRow = row;

        List<Card> cards = this.columns[column];
        for (int i = row; i < cards.Count; i++)
        {
            Card dummy = Instantiate(this.cardPrefab, this.cursor.transform);
            dummy.Init(cards[i].suit, cards[i].rank, true, this.cardSprites);
            // The place Cursor.UpdatePosition gives carried cards.
            dummy.transform.localPosition = new Vector3(-10, -10 - (i - row) * FaceUpInterval, -1);
            dummy.sr.sortingOrder = HeldSortingOrder + i;
            this.selectedDummys.Add(dummy);
            cards[i].Selected();
        }
    }

    /// <summary>
    /// Shows the held cards again and drops their copies; with animation they slide back from
    /// where the copies were.
    /// </summary>
    private void ReturnSelectedCards(bool isAnimation)
    {
        List<Card> cards = this.columns[this.selectedColumn];
        for (int i = 0; i < this.selectedDummys.Count; i++)
        {
            Card card = cards[this.selectedRow + i];
            Card dummy = this.selectedDummys[i];
            card.Canceled();
            if (isAnimation)
            {
                card.transform.position = dummy.transform.position;
                this.AddCardAction(card.SetPositionWithAnima(this.selectedColumn, this.selectedRow + i, cards));
            }
            // Unparented first: the cursor takes each child for a carried card until the end of
            // the frame.
            dummy.transform.SetParent(null);
            Destroy(dummy.gameObject);
        }
        this.selectedDummys.Clear();
    }

    /// <summary>
    /// Drops the held run on the column and turns up the card it uncovered; a completed run is
    /// released on the next frame.
    /// </summary>
    private void MoveSelectedCards(int column)
    {
        int fromColumn = this.selectedColumn;
        int fromRow = this.selectedRow;
        int toRow = this.columns[column].Count;

        this.ReturnSelectedCards(false);
        foreach (Card card in this.TakeCards(fromColumn, fromRow))
        {
            this.AddCard(column, card, false);
        }
        this.recorder.RecordMove(fromColumn, fromRow, column, toRow);
        this.gameDisplay.AddScore(MoveScore);
        this.cursor.ChangePosition(column, toRow);
        this.TurnIfNeed(fromColumn);
        // Nothing moves after a drop, so input is held until the release.
        this.cardActionCount++;
        this.StartCoroutine(this.ReleaseAfterCursorAction(true));
    }

    /// <summary>
    /// Releases the runs that a deal or a drop completed, once the cursor has handled the move on
    /// the board as the move left it: it re-seats itself on the first frame after the dealt cards
    /// have arrived, and checks a drop in the frame of the drop. Then turns up the cards that the
    /// releases uncovered and corrects the cursor.
    /// </summary>
    private IEnumerator ReleaseAfterCursorAction(bool isDrop)
    {
        if (!isDrop)
        {
            yield return new WaitWhile(() => this.isCardAction);
        }
        yield return null;

        bool isReleased = false;
        for (int column = 0; column < ColumnNum; column++)
        {
            if (this.ReleaseIfComplete(column))
            {
                this.TurnIfNeed(column);
                isReleased = true;
            }
        }
        if (isDrop)
        {
            this.cardActionCount--;
            this.soundManager.PlaySe(isReleased ? SeName.GameCardPutComplete : SeName.GameCardPut);
        }
        if (isReleased)
        {
            this.cursor.CorrectCursorAfterRemoveCard();
        }
    }

    /// <summary>
    /// Releases the column's foot when it is K to A of one suit; the eighth release clears the
    /// stage.
    /// </summary>
    private bool ReleaseIfComplete(int column)
    {
        List<Card> cards = this.columns[column];
        int row = cards.Count - SuitCardNum;
        if (row < 0 || cards[cards.Count - 1].rank != 1 || this.GetSelectableRowNumber(column) > row)
        {
            return false;
        }

        List<Card> run = this.TakeCards(column, row);
        this.recorder.RecordRelease(column, run[0].suit);
        this.gameDisplay.AddScore(ReleaseScore);
        this.soundManager.PlaySe(SeName.GameCardRemoveComplete);

        Vector3 position = new Vector3(ReleasedX + this.releasedRuns.Count * ReleasedInterval, -DeckY, -1.0f);
        for (int i = 0; i < run.Count; i++)
        {
            // The king lies on top of its pile.
            run[i].sr.sortingOrder = ReleasedSortingOrder + (this.releasedRuns.Count + 1) * SuitCardNum - i;
            this.AddCardAction(run[i].transform.DOMove(position, CardMoveDuration).SetDelay(ReleaseDelay));
        }
        this.releasedRuns.Add(run);

        SavedataManager savedataManager = SavedataManager.GetSavedataManager();
        if (!savedataManager.GetAchievementFirstComp())
        {
            AchievementChecker.CheckFirstComp();
            savedataManager.SetAchievementFirstComp();
        }

        if (this.releasedRuns.Count == ClearReleaseNum)
        {
            this.Clear();
        }
        return true;
    }

    /// <summary>
    /// Turns up a face-down card at the column's foot.
    /// </summary>
    private void TurnIfNeed(int column)
    {
        List<Card> cards = this.columns[column];
        if (cards.Count > 0 && !cards[cards.Count - 1].IsFaceUp())
        {
            cards[cards.Count - 1].SetFaceUp(true);
            this.recorder.RecordTurn(column, cards.Count - 1);
            this.soundManager.PlaySe(SeName.GameCardTurn);
        }
    }

    /// <summary>
    /// Stops the game, plays the clear animation with the kings of the released runs and saves
    /// the result. Input stays stopped.
    /// </summary>
    private void Clear()
    {
        this.gameDisplay.StopTimeCount();
        this.cursor.FadeOut();

        int stage = CardDealer.GetLastChooseStage();
        float time = this.gameDisplay.GetPrevTime();
        int score = this.gameDisplay.GetScore();
        List<Card> kings = new List<Card>();
        foreach (List<Card> run in this.releasedRuns)
        {
            kings.Add(run[0]);
        }
        // Started before saving: it reads the old bests.
        this.clearAnimation.StartClearAnim(stage, kings, time, score, !this.isUsedHint, !this.isUsedRedo);

        SavedataManager savedataManager = SavedataManager.GetSavedataManager();
        bool isClearedBefore = savedataManager.GetClearFlag(stage);
        savedataManager.SetClearFlag(true, stage);
        savedataManager.SetBestClearTimeIfNeed(time, stage);
        savedataManager.SetBestScoreIfNeed(score, stage);
        if (isClearedBefore)
        {
            savedataManager.SetLastClear(stage);
        }
        else
        {
            savedataManager.SetFirstClear(stage);
        }

        int clearNum = 0;
        for (int i = 1; i <= StageNum; i++)
        {
            if (savedataManager.GetClearFlag(i))
            {
                clearNum++;
            }
        }
        if (clearNum >= ThirdThemeClearNum && savedataManager.GetReleasedThemeNum() < 3)
        {
            savedataManager.SetThemeReleaseFlag(3);
        }
        else if (clearNum >= SecondThemeClearNum && savedataManager.GetReleasedThemeNum() < 2)
        {
            savedataManager.SetThemeReleaseFlag(2);
        }
        savedataManager.ConfirmSave();
    }

    /// <summary>
    /// Adds the card at the column's foot and moves it to its place.
    /// </summary>
    private void AddCard(int column, Card card, bool isAnimation)
    {
        List<Card> cards = this.columns[column];
        cards.Add(card);
        if (isAnimation)
        {
            this.AddCardAction(card.SetPositionWithAnima(column, cards.Count - 1, cards));
        }
        else
        {
            card.SetPosition(column, cards.Count - 1, cards);
        }
    }

    /// <summary>
    /// Removes the cards from the row to the foot of the column and returns them.
    /// </summary>
    private List<Card> TakeCards(int column, int row)
    {
        List<Card> cards = this.columns[column];
        List<Card> taken = cards.GetRange(row, cards.Count - row);
        cards.RemoveRange(row, taken.Count);
        return taken;
    }

    /// <summary>
    /// Input waits until this tween and every other card tween have ended.
    /// </summary>
    private void AddCardAction(Tween tween)
    {
        this.cardActionCount++;
        tween.OnComplete(() => this.cardActionCount--);
    }

    /// <summary>
    /// Puts the cursor back on its card once the cards have stopped moving.
    /// </summary>
    private IEnumerator ChangeCursorPositionAfterCardAction()
    {
        yield return new WaitWhile(() => this.isCardAction);
        this.cursor.ChangePosition(this.cursor.GetColumn(), this.cursor.GetRow());
    }
}
