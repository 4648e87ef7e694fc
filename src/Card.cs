using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Card : MonoBehaviour
{
    public Suit suit;       /**< カードのスート */
    public int rank;        /**< カードのランク */
    private bool isFaceUp;  /**< カードが表面を向いているか */
    public CardSprites cardSprites;    /**< カードのスプライト（表面のスプライトと裏面）が格納されるクラス */
    private SpriteRenderer _sr;         /**< カードのスプライトレンダラー */
    private Action _callback = null;    /**< 次の更新時に一度だけ呼ばれるコールバック */
    private float CardSetPositionDuration = 0.25f;  /**< カードの移動時間 */

    /**
     * @brief カードのスプライトレンダラーを取得する関数
     */
    public SpriteRenderer sr => _sr != null ? _sr : (_sr = GetComponent<SpriteRenderer>());
    /**
     * @brief スタート関数
     */
    void Start()
    {
    }
    /**
     * @brief 更新関数
     */
    private void Update()
    {
        // Runs on the next frame after SetPositionWithAnima, not when the 0.25 s move ends, and
        // only once because it is cleared after the call.
        if (this._callback != null)
        {
            this._callback();
            this._callback = null;
        }
    }

    /**
     * @brief カードの初期化を行う関数
     * @param card_data カードのデータ
     * @param card_sprites カードのスプライトを集めたオブジェクト
     */
    public void Init(InvisibleCard card_data, CardSprites card_sprites)
    {
        // Copies the data only; the picture is not refreshed until ChangeSprite or SetFaceUp runs.
        this.cardSprites = card_sprites;
        this.suit = card_data.suit;
        this.rank = card_data.rank;
        this.isFaceUp = card_data.isFaceUp;
    }

    /**
     * @brief カードの初期化を行う関数
     * @param suit 変更対象のスプライトのスート
     * @param rank 変更対象のスプライトのランク
     * @param is_face_up 表面を向いているかどうか
     * @param card_sprites カードのスプライトを集めたオブジェクト
     */
    public void Init(Suit suit, int rank, bool is_face_up, CardSprites card_sprites)
    {
        this.cardSprites = card_sprites;
        this.ChangeSprite(suit, rank, is_face_up);
    }

    /**
     * @brief カードの位置を変更する関数
     * @param x x座標
     * @param y y座標
     */
    public void SetPosition(float x, float y)
    {
        // Layout y grows downward, so it is negated for world space; z of -1 matches every other
        // placement.
        this.transform.position = new Vector3(x, -y, -1.0f);
    }

    /**
     * @brief カードの位置を取得する関数
     * @return カードの位置
     */
    public Vector3 GetPosition()
    {
        var pos = this.transform.position;
        // Undoes the negation in SetPosition so callers get layout coordinates back.
        pos.y = -pos.y;
        return pos;
    }

    /**
     * @brief 列からx座標を算出する関数
     * @param column 列
     */
    public int CalcPositionX(int column)
    {
        // Column 2 gives 123 + 2 * 186 = 495.
        return 123 + column * 186;
    }

    /**
     * @brief カードの列から、Y座標を算出する
     * @param row 行
     * @param cards 列のカードのリスト
     */
    public int CalcPositionY(int row, List<Card> cards)
    {
        int position_interval_from_bottom_card = 0; /**< カード同士の間隔分だけずらす際の加算値 */
        // Sums the gaps of the cards below this row, so cards must hold at least row entries; row
        // 0 stays at 155.
        for (int i = 0; i < row; i++)
        {
            position_interval_from_bottom_card += CardManager.GetCardInterval(cards,
                cards[i].IsFaceUp(), i == 0);
        }
        return 155 + position_interval_from_bottom_card;
    }

    /**
     * @brief カードの位置を設定する関数
     * @param column 列
     * @param row 行
     * @param cards 列のカードのリスト
     */
    public void SetPosition(int column, int row, List<Card> cards)
    {
        int position_x = CalcPositionX(column);
        int position_y = CalcPositionY(row, cards);
        // Steps of 10 per row, so row 0 gets 10 and row 3 gets 40, drawing later rows over earlier
        // ones.
        this.GetComponent<SpriteRenderer>().sortingOrder = (row + 1) * 10;      // 一番上に表示するためのソートオーダー
        this.transform.position = new Vector3(position_x, -position_y, -1.0f);
    }
    
    /**
     * @brief カードの位置をアニメーションで設定する関数
     * @param column 列
     * @param row 行
     * @param cards 列のカードのリスト
     * @param callback 次の更新時に呼ばれるコールバック
     */
    public Tween SetPositionWithAnima(int column, int row, List<Card> cards, Action callback = null)
    {
        int position_x = CalcPositionX(column);
        int position_y = CalcPositionY(row, cards);
        this.GetComponent<SpriteRenderer>().sortingOrder = (row + 1) * 10;      // 一番上に表示するためのソートオーダー
        // Replaces any callback still pending.
        this._callback = callback;
        return this.transform.DOMove(new Vector3(position_x, -position_y, -1.0f), CardSetPositionDuration);
    }
    
    /**
     * @brief カードのスプライトを変更する関数
     * @param suit 変更対象のカードのスプライトのスート
     * @param rank 変更対象のカードのスプライトのランク
     * @param is_face_up 表面を向いているかどうか
     */
    public void ChangeSprite(Suit suit, int rank, bool is_face_up)
    {
        this.suit = suit;
        this.rank = rank;
        this.isFaceUp = is_face_up;
        this.UpdateSprite();
    }
    
    /**
     * @brief カードのスプライトレンダラーを更新する関数
     */
    private void UpdateSprite()
    {
        if (!this.isFaceUp)
        {
            // Face-down cards show the back whatever their suit and rank.
            this.sr.sprite = this.cardSprites.reversed;
            return;
        }

        this.sr.sprite = this.cardSprites.Get(suit, rank);
    }

    /**
     * @brief 選択中のカードを非表示にする関数
     */
    public void Selected()
    {
        // An inactive object gets no Update, so a pending callback waits until Canceled shows it
        // again.
        this.gameObject.SetActive(false);
    }

    /**
     * @brief カードの選択を解除し再表示する関数
     */
    public void Canceled()
    {
        this.gameObject.SetActive(true);
    }

    /**
     * @brief カードの表面を向いているかを設定する関数
     * @param is_face_up 表を向いているかのフラグ
     */
    public void SetFaceUp(bool is_face_up)
    {
        this.isFaceUp = is_face_up;
        this.UpdateSprite();
    }

    /**
     * @brief カードの表面を向いているかを取得する関数
     * @return 表を向いているかのフラグ
     */
    public bool IsFaceUp()
    {
        return this.isFaceUp;
    }
}
