/*
 * On start, finds or creates an InputManager and turns off its input log. Each frame it loads a
 * scene on a button press: A opens GamePlay, B opens Option, Y opens HowToPlay and X opens Title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadSceneTest : MonoBehaviour
{
    private InputManager inputManager;

    private bool isSelectScene = false;

    // Use this for initialization
    void Start()
    {
        GameObject inputController = GameObject.Find("InputManager");
        if (null != inputController)
        {
            inputManager = inputController.GetComponent<InputManager>();
        }

        //他のシーンから編集するとき用
        if (null == inputManager)
        {
            // Instantiate gives spawned copies this "(Clone)" name, so this finds an InputManager
            // that another scene created.
            inputController = GameObject.Find("InputManager(Clone)");
            if (null != inputController)
            {
                inputManager = inputController.GetComponent<InputManager>();
            }
        }

        //何らかのエラーでそれでもなかったときの処置
        if (null == inputManager)
        {
            // As a last resort, the prefab at Resources/Prefabs/InputManager is spawned and its
            // component is used.
            inputManager = Instantiate(Resources.Load<GameObject>("Prefabs/InputManager")).GetComponent<InputManager>();
        }

        //入力ログは表示しない
        inputManager.SetShowInputLog(false);
    }

    // Update is called once per frame
    void Update()
    {
        // This flag is never set to true, so input is read every frame.
        if (isSelectScene)
        {
            return;
        }

        // The else-if chain handles at most one key per frame, checking A, B, Y and X in that
        // order.
        if (inputManager.GetKeyDown(InputManager.Key.A))
        {
            SceneManager.LoadScene("GamePlay");
        }
        else if (inputManager.GetKeyDown(InputManager.Key.B))
        {
            SceneManager.LoadScene("Option");
        }
        else if (inputManager.GetKeyDown(InputManager.Key.Y))
        {
            SceneManager.LoadScene("HowToPlay");
        }
        else if (inputManager.GetKeyDown(InputManager.Key.X))
        {
            SceneManager.LoadScene("Title");
        }
    }
}
