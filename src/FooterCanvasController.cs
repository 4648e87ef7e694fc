/*
 * Wraps the scene's FooterCanvas so callers can change its description text and A/B button labels.
 * The constructor finds every object by name and supports two layouts: direct children named A_btn
 * and B_btn, or A_Layout and B_Layout under LayoutObject. The system language is read once at
 * construction. Each text change also applies LanguageManager.GetFont. FooterCanvas must exist
 * when an instance is created.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class FooterCanvasController
{
    private GameObject FooterCanvas;
    private Text description;
    private Image A_btn, B_btn;
    private Text A_text, B_text;
    private Transform Trans_A, Trans_B;
    private int now_lang;
    
    public FooterCanvasController()
    {
        FooterCanvas = GameObject.Find("FooterCanvas");
        description = FooterCanvas.transform.Find("Description").GetComponent<Text>();
        Trans_A = FooterCanvas.transform.Find("A_btn");
        Trans_B = FooterCanvas.transform.Find("B_btn");

        // With no direct A_btn child, both buttons are taken from under LayoutObject.
        if(Trans_A == null)
        {
            Trans_A = FooterCanvas.transform.Find("LayoutObject").Find("A_Layout");
            Trans_B = FooterCanvas.transform.Find("LayoutObject").Find("B_Layout");
        }

        // Each button transform is then searched for its own child named A_btn or B_btn to get the
        // Image. In the direct layout, that means a grandchild with the same name.
        B_btn = Trans_B.Find("B_btn").GetComponentInChildren<Image>();
        A_btn = Trans_A.Find("A_btn").GetComponentInChildren<Image>();
        // Each label is the first Text found under its button transform.
        A_text = Trans_A.GetComponentInChildren<Text>();
        B_text = Trans_B.GetComponentInChildren<Text>();
        // Cached here, so ChangeDescription keeps using the language read at construction.
        now_lang = LanguageManager.GetSystemLanguage();
    }

    ~FooterCanvasController()
    {
        FooterCanvas = null;
        description = null;
    }

    /// <summary>
    /// 画面下部の説明文を変更する
    /// </summary>
    public void ChangeDescription(string key)
    {
        if (description == null) return;
        // An empty key clears the text without a TextManager lookup or font change.
        if(key == string.Empty)
        {
            description.text = string.Empty;
            return;
        }
        description.text = TextManager.GetText(now_lang, TextManager.Scene.Footer, key);
        description.font = LanguageManager.GetFont();        
    }

    #region フリーテキスト
    public void ChangeDescriptionFreeText(string text)
    {
        // Shows the given text as is, with no TextManager lookup.
        description.text = text;
        description.font = LanguageManager.GetFont();
    }

    public void ChangeBtnText(string a_text,string b_text)
    {
        // An empty label hides the whole button, its icon included. Any other value shows it and
        // sets the label.
        if(a_text == string.Empty)
        {
            Trans_A.gameObject.SetActive(false);
        }
        else
        {
            Trans_A.gameObject.SetActive(true);
            A_text.text = a_text;
            A_text.font = LanguageManager.GetFont();
        }

        if(b_text == string.Empty)
        {
            Trans_B.gameObject.SetActive(false);
        }
        else
        {
            Trans_B.gameObject.SetActive(true);
            B_text.text = b_text;
            B_text.font = LanguageManager.GetFont();
        }
    }

    public void ChangeBtnTextFree(Dictionary<string,string> btns)
    {
        foreach(KeyValuePair<string,string> pair in btns)
        {
            // Each key such as "A" maps to "A_Layout" under LayoutObject, and keys with no
            // matching object are skipped. An empty value clears the label and then hides the
            // button.
            Transform trans = FooterCanvas.transform.Find("LayoutObject").Find(pair.Key + "_Layout");
            if (trans == null) continue;
            if(pair.Value == string.Empty)
            {
                trans.GetComponentInChildren<Text>().text = string.Empty;
                trans.gameObject.SetActive(false);
            }
            else
            {
                trans.gameObject.SetActive(true);
                trans.GetComponentInChildren<Text>().text = pair.Value;
                trans.GetComponentInChildren<Text>().font = LanguageManager.GetFont();
            }
        }
    }
    #endregion
    public void FadeInFooter(Action callback)
    {
        // Alpha is reset to 0 so every call fades from fully hidden to visible over 0.3 seconds,
        // then invokes the callback.
        FooterCanvas.GetComponent<CanvasGroup>().alpha = 0;

        FooterCanvas.GetComponent<CanvasGroup>().DOFade(1, .3f).OnComplete(delegate {
            callback();
        });
    }

}
