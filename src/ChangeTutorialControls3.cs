/*
 * Shows either the button or the key tutorial graphic, depending on whether the input manager
 * reports button input. The choice is rechecked every frame, so changing device swaps the graphic.
 * Each frame it also reads the main animator's layer-0 progress, wraps it into 0..1, and replays
 * the visible hint animator's current state at that point, keeping the hint in step with the main
 * animator.
 */
using UnityEngine;

public class ChangeTutorialControls3 : MonoBehaviour
{
    [SerializeField]
    private GameObject tutorial_controls_3_btn;

    [SerializeField]
    private GameObject tutorial_controls_3_key;

    [SerializeField]
    private Animator tutorial_controls_3_animator;

    [SerializeField]
    private Animator tutorial_controls_3_animator_key;


    [SerializeField]
    private Animator tutorial_controls_3_animator_button;

    private InputManager inputManager;
    private bool isPad;

    AnimatorStateInfo info_trump;
    AnimatorStateInfo info_key;
    AnimatorStateInfo info_button;

    // Start is called before the first frame update
    void Start()
    {

        // Start sets the initial visibility so the right graphic shows before the first Update.
        inputManager = InputManager.GetInputManager();
        isPad =  inputManager.IsButton;
        
        if(isPad)
        {
            tutorial_controls_3_btn.SetActive(true);
            tutorial_controls_3_key.SetActive(false);
        }
        else
        {
            tutorial_controls_3_btn.SetActive(false);
            tutorial_controls_3_key.SetActive(true);
        }

    }

    // Update is called once per frame
    void Update()
    {
        isPad = inputManager.IsButton;
        
        if(isPad)
        {
            tutorial_controls_3_btn.SetActive(true);
            tutorial_controls_3_key.SetActive(false);

            
            info_trump = tutorial_controls_3_animator.GetCurrentAnimatorStateInfo(0);
            info_button = tutorial_controls_3_animator_button.GetCurrentAnimatorStateInfo(0);
            
            
            float timeTrump = info_trump.normalizedTime;
            // normalizedTime keeps growing across loops, e.g. 2.3 on the third pass; Repeat
            // reduces it to 0.3 so Play receives a phase within a single cycle.
            float normalizeTimeTrump = Mathf.Repeat(timeTrump, 1.0f);

            int stateHash_key = info_button.shortNameHash;
            
            // Replaying the hint's own current state at the main animator's phase overrides the
            // hint's own timing each frame, so the two stay in step.
            tutorial_controls_3_animator_button.Play(stateHash_key, 0, normalizeTimeTrump);
            

        }
        else
        {
            tutorial_controls_3_btn.SetActive(false);
            tutorial_controls_3_key.SetActive(true);

            info_trump = tutorial_controls_3_animator.GetCurrentAnimatorStateInfo(0);
            info_key = tutorial_controls_3_animator_key.GetCurrentAnimatorStateInfo(0);
            
            
            
            float timeTrump = info_trump.normalizedTime;
            float normalizeTimeTrump = Mathf.Repeat(timeTrump, 1.0f);

            int stateHash_key = info_key.shortNameHash;
            
            // Same sync for the key animator; the button animator is not synced while it is
            // hidden.
            tutorial_controls_3_animator_key.Play(stateHash_key, 0, normalizeTimeTrump);
        }
        
    }
}
