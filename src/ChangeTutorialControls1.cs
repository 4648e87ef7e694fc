using UnityEngine;

public class ChangeTutorialControls1 : MonoBehaviour
{
    [SerializeField]
    private Animator tutorial_controls_1_animator;

    /// <summary>
    /// Phase of the current layer-0 state, always within 0..1 after wrapping; refreshed every
    /// frame.
    /// </summary>
    public float TrumpAnimNormalizeTime { get; private set; }

    private AnimatorStateInfo info_trump;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        info_trump = tutorial_controls_1_animator.GetCurrentAnimatorStateInfo(0);

        // Wraps looping normalized time into 0..1, so 2.3 loops in becomes 0.3, for other
        // animators to follow.
        TrumpAnimNormalizeTime = Mathf.Repeat(info_trump.normalizedTime, 1.0f);
    }
}
