/*
 * Animates a cursor sprite between fixed offsets around its parent using DOTween. Each move method
 * swaps the sprite, sets a rotation and starts a local-move tween that it stores in NowTween, so
 * IsTweening stays true until FinishNowTween clears it. When a tween completes, the caller's
 * callback runs first, then the one-shot callback registered through AddNowTweenCompleteCallback.
 * Warp slides the cursor horizontally to one x value, reappears at another and chains into the
 * chosen move at half duration. Start must run before MovePointSide, which reads the column from
 * the parent Cursor.
 */
using System;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class CursorAnimation : MonoBehaviour
{
    /// <summary>
    /// Base duration in seconds that each move multiplies by anim_ratio. With the default of 0,
    /// every tween has zero length unless a value is set in the Inspector.
    /// </summary>
    [SerializeField] private float ANIMATION_TIME = 0;
    [SerializeField] private Ease easing;
    [SerializeField] private SpriteRenderer sprRenderer;
    [SerializeField] private Sprite point;
    [SerializeField] private Sprite hold;
    [SerializeField] private Sprite palm;

    /// <summary>
    /// Local targets relative to the parent. Warp also adds them to world positions to place the
    /// cursor before it chains a move.
    /// </summary>
    private Vector3 pointPos = new Vector3(0, -140, 0);
    private Vector3 sidePos = new Vector3(-136, 90, 0);
    private Vector3 holdPos = new Vector3(-20, -145, 0);
    private Vector3 palmPos = Vector3.zero;
    /// <summary>
    /// Set in Start from the parent; MovePointSide calls GetColumn on it.
    /// </summary>
    private Cursor cursor;

    public enum Move
    {
        Point,
        Side,
        Hold,
        Palm,
    }

    /// <summary>
    /// Matches the signature of all four move methods so Warp can pick one and call it after the
    /// slide.
    /// </summary>
    private delegate void MoveFunc(Vector3 old_pos, float anim_ratio, Action callback = null);

    private Tween NowTween;
    /// <summary>
    /// NowTween is cleared only in FinishNowTween, which runs from a move's OnComplete.
    /// </summary>
    public bool IsTweening
    {
        get { return NowTween != null; }
    }

    /// <summary>
    /// Holds at most one extra callback; it fires once at the end of the current move and is then
    /// dropped.
    /// </summary>
    private Action NowTweenCompleteCallback;

    /// <summary>
    /// Kept apart from NowTween because the move started when the warp completes overwrites
    /// NowTween, while SkipWarp still needs the warp tween.
    /// </summary>
    Tween WarpTween;

    private void Start()
    {
        cursor = transform.GetComponentInParent<Cursor>();
    }

    public Vector3 GetPointerPos()
    {
        // DOTween.Kill without its complete flag stops the tweens where they are, so their
        // OnComplete callbacks do not run.
        DOTween.Kill(transform);
        return sprRenderer.transform.position;
    }

    public void MovePoint(Vector3 old_pos, float anim_ratio = 1, Action callback = null)
    {
        sprRenderer.sprite = point;
        // The start is set in world space while the target is local, so the cursor travels from
        // old_pos to a spot fixed relative to the parent.
        transform.position = old_pos;
        transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
        NowTween = transform.DOLocalMove(pointPos, ANIMATION_TIME * anim_ratio).SetEase(easing)
            .OnComplete(() =>
            {
                // The caller's callback runs before the registered one-shot callback and before
                // NowTween is cleared.
                if(callback != null)callback.Invoke();
                FinishNowTween();
            });
    }

    public void MovePointSide(Vector3 old_pos, float anim_ratio = 1, Action callback = null)
    {
        sprRenderer.sprite = point;
        transform.position = old_pos;
        Vector3 dest = sidePos;
        
        // Any column other than 0 rotates the sprite -90 degrees about z. Column 0 mirrors it with
        // Euler(180, 0, 90) and flips the target x, so the cursor ends at x 136 instead of -136.
        if(cursor.GetColumn() != 0)
        {
            transform.rotation = Quaternion.AngleAxis(-90f, Vector3.forward);
        }
        else
        {
            transform.rotation = Quaternion.Euler(180, 0, 90);
            dest.x = -dest.x;
        }

        NowTween = transform.DOLocalMove(dest, ANIMATION_TIME * anim_ratio).SetEase(easing)
            .OnComplete(() =>
            {
                if(callback != null) callback.Invoke();
                FinishNowTween();
            });
    }

    public void MoveHold(Vector3 old_pos, float anim_ratio = 1, Action callback = null)
    {
        sprRenderer.sprite = hold;
        transform.position = old_pos;
        transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
        NowTween = transform.DOLocalMove(holdPos, ANIMATION_TIME * anim_ratio).SetEase(easing)
            .OnComplete(() =>
            {
                if(callback != null) callback.Invoke();
                FinishNowTween();
            }); 
    }

    /// <summary>
    /// Unlike the other moves, this does not reset the position first; it moves to local_dest.
    /// </summary>
    public void MovePalm(Vector3 local_dest, float anim_ratio = 1, Action callback = null)
    {
        sprRenderer.sprite = palm;
        transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
        // No position reset here, so the palm tweens from wherever the cursor currently is.
        NowTween = transform.DOLocalMove(local_dest, ANIMATION_TIME * anim_ratio).SetEase(easing)
            .OnComplete(() =>
            {
                if(callback != null) callback.Invoke();
                FinishNowTween();
            });
    }

    public void WarpToLeft(Vector3 old_pos, float new_y, Move move, Action callback = null)
    {
        Warp(old_pos, new_y, move, true, callback);
    }

    public void WarpToRight(Vector3 old_pos, float new_y, Move move, Action callback = null)
    {
        Warp(old_pos, new_y, move, false, callback);
    }

    void Warp(Vector3 old_pos, float new_y, Move move, bool to_left, Action callback = null)
    {
        // to_left slides out to x 1983 and re-enters at -63; to the right is the reverse. Both
        // values are world x positions, because DOMoveX works in world space.
        int moveto_x = to_left ? 1983 : -63, 
            into_x = to_left ? -63 : 1983;
        transform.position = old_pos;

        WarpTween = transform.DOMoveX(moveto_x, ANIMATION_TIME * 0.5f).SetEase(easing)
            .OnComplete(() =>
            {
                // Worked example: to_left with Move.Point and new_y 500 places the cursor at (-63,
                // 360) before MovePoint runs. With Move.Side and to_left, x becomes -63 - (-136) =
                // 73; to the right it becomes 1983 + (-136) = 1847.
                var pos = transform.position;
                pos.x = into_x;
                MoveFunc f;
                if (move == Move.Point)
                {
                    pos.y = new_y + pointPos.y;
                    pos.x += pointPos.x;
                    f = MovePoint;
                }
                else if (move == Move.Hold)
                {
                    pos.y = new_y + holdPos.y;
                    pos.x += holdPos.x;
                    f = MoveHold;
                }
                else if (move == Move.Side)
                {
                    pos.y = new_y + sidePos.y;
                    if (to_left) pos.x -= sidePos.x;
                    else pos.x += sidePos.x;
                    f = MovePointSide;
                }
                else
                {
                    pos.y = new_y + palmPos.y;
                    pos.x += palmPos.x;
                    f = MovePalm;
                }

                // The warp callback runs before the cursor is repositioned and is not passed to
                // the chained move, which gets no callback.
                if (callback != null) callback();

                transform.position = pos;
                // The chained move starts from the position just set and runs at half of
                // ANIMATION_TIME.
                f(transform.position, .5f);
            });
        // The warp tween's OnComplete does not call FinishNowTween. IsTweening therefore stays
        // true through the slide and is cleared when the chained move completes.
        NowTween = WarpTween;
    }

    public void SkipWarp()
    {
        // Sets the warp's play position to its full duration so it jumps to the end.
        WarpTween.fullPosition = WarpTween.Duration();
    }

    public float GetAnimationTime()
    {
        return ANIMATION_TIME;
    }

    public Ease GetEase()
    {
        return easing;
    }

    public bool AddNowTweenCompleteCallback(Action callback)
    {
        // Registration is refused while another callback is pending; the earlier callback is kept
        // and false is returned.
        if (NowTweenCompleteCallback != null)return false;
        NowTweenCompleteCallback = callback;
        return true;
    }

    void FinishNowTween()
    {
        if (NowTweenCompleteCallback != null) NowTweenCompleteCallback.Invoke();
        NowTween = null;
        NowTweenCompleteCallback = null;
    }
}
