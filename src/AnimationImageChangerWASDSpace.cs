/*
 * Chooses the same pad, arrow or WASD sprite as AnimationImageChanger, and also drives the parent
 * object's Animator every frame. This keeps the control hint in step with a
 * ChangeTutorialControls1 found among its parents. Start caches the parent Animator and that
 * component. Update then re-reads InputManager, sets the sprite and plays a state chosen by the
 * input style.
 */
using UnityEngine;

public class AnimationImageChangerWASDSpace : MonoBehaviour {

    private bool isPad = false;
    private bool currentPad = false;
    private bool currentHandType = false;

    private UnityEngine.GameObject parent = null;

    [SerializeField]
    private UnityEngine.Sprite image_Pad;
    [SerializeField]
    private UnityEngine.Sprite image_ArrowHand;
    [SerializeField]
    private UnityEngine.Sprite image_WASDHand;

    private SavedataManager savedataManager;
    private InputManager inputManager;
    ChangeTutorialControls1 changeTutorialControls1;

    bool isAnimeButton = false;
    bool isAnimatorButton = false;
    /// <summary>
    /// Read from the parent GameObject in Start, so that parent must carry an Animator before
    /// Update's Play calls run.
    /// </summary>
    public UnityEngine.Animator Animator { get; private set; }
    public bool IsAnimatorButton { get { return isAnimatorButton; } }

    bool startAnime = false;

    void Start () {
        savedataManager = SavedataManager.GetSavedataManager();
        parent = this.gameObject.transform.parent.gameObject;
        Animator = parent.GetComponent(typeof(UnityEngine.Animator)) as UnityEngine.Animator;
        changeTutorialControls1 = GetComponentInParent<ChangeTutorialControls1>();
        inputManager = InputManager.GetInputManager();
        isPad = inputManager.IsButton;
        currentPad = isPad;
        currentHandType = inputManager.IsCursor;
        SetImage();
    }

    /// <summary>
    /// Each frame plays the state at a normalized time of twice TrumpAnimNormalizeTime, so the
    /// hint's position follows that value; for example, 0.25 places it at 0.5. Pad and arrow-key
    /// input share the "tutorial_controls_1_btn" state, and only WASD uses the "_space" variant.
    /// </summary>
    private void Update () {
        isPad = inputManager.IsButton;
        currentPad = isPad;
        currentHandType = inputManager.IsCursor;
        parent = this.gameObject.transform.parent.gameObject;

        if (currentPad == true)
        {
            SetImage();
            Animator.Play("tutorial_controls_1_btn", 0, changeTutorialControls1.TrumpAnimNormalizeTime * 2);

        }
        else if (currentHandType == true)
        {
            SetImage();
            Animator.Play("tutorial_controls_1_btn" , 0, changeTutorialControls1.TrumpAnimNormalizeTime * 2);
        }
        else if (currentHandType != true)
        {
            SetImage();
            Animator.Play("tutorial_controls_1_btn_space", 0, changeTutorialControls1.TrumpAnimNormalizeTime * 2);
        }
    }

    private void SetImage()
    {
        // Same three-way choice as Update, and likewise needs an Image component on this
        // GameObject.
        if (currentPad == true)
        {
            transform.GetComponent<UnityEngine.UI.Image>().sprite = image_Pad;
        }
        else if (currentHandType == true)
        {
            transform.GetComponent<UnityEngine.UI.Image>().sprite = image_ArrowHand;
        }
        else if (currentHandType != true)
        {
            transform.GetComponent<UnityEngine.UI.Image>().sprite = image_WASDHand;
        }
    }
}
