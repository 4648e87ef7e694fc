using UnityEngine;
using UnityEngine.UI;

public class TextSetter : MonoBehaviour
{
    [SerializeField]
    private TextManager.Scene Scene;
    [SerializeField]
    private string key;

    // Start is called before the first frame update
    void Start()
    {
        // Text is looked up once at Start; a later language change does not update it.
        GetComponent<Text>().text = TextManager.GetText(LanguageManager.GetSystemLanguage(), Scene, key);
        GetComponent<Text>().font = LanguageManager.GetFont();
    }
}
