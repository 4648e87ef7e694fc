/*
 * Sets the sprite on this object's UI Image to match the input style reported by InputManager,
 * once in Start and again every frame. Pad input wins. Otherwise IsCursor selects the arrow-key
 * hand sprite, and anything else selects the WASD hand sprite. isPad and currentPad always hold
 * the same value.
 */
using UnityEngine;

public class AnimationImageChanger : MonoBehaviour {

    bool isPad = false;
    bool currentPad = false;
    bool currentHandType = false;


    [SerializeField]
    private UnityEngine.Sprite image_Pad;
    [SerializeField]
    private UnityEngine.Sprite image_ArrowHand;
    [SerializeField]
    private UnityEngine.Sprite image_WASDHand;

    SavedataManager savedataManager;
    InputManager inputManager;
    // Use this for initialization
    void Start () {
        savedataManager = SavedataManager.GetSavedataManager();
        inputManager = InputManager.GetInputManager();
        isPad = inputManager.IsButton;
        currentPad = isPad;
        currentHandType = inputManager.IsCursor;
        SetImage();
    }

    // Update is called once per frame
    void Update () {
        isPad = inputManager.IsButton;
        currentPad = isPad;
        currentHandType = inputManager.IsCursor;
        SetImage();
    }

    private void SetImage()
    {
        // Needs an Image on this same GameObject. The last else-if is always true when reached, so
        // each call assigns exactly one of the three sprites.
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
