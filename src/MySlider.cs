/*
 * Draws a stepped slider from UI Images. Fill's x scale shows Value as a fraction of MaxValue,
 * Icon moves to the fill's right end, and dot Images at the inner steps switch between on and off
 * sprites. Start loads both dot sprites and creates the dots. SetValue then updates fill, icon and
 * dots, so it relies on Start having run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MySlider : MonoBehaviour
{
    [SerializeField] Image BackGround = null;
    [SerializeField] Image Fill = null;
    [SerializeField] Image Icon = null;
    [SerializeField] GameObject DotParents = null;

    private Sprite OnDot = null;
    private Sprite OffDot = null;
    private List<Image> DotLists = new List<Image>();

	private const float IconPosXOffset = 124f;	// この値引いとくと位置的に良い感じ

    private int Value = 3; // 初期値
    /// <summary>
    /// Counts marks including zero; MaxValue is one less and is the top value. Example: 5 gives
    /// values 0 to 4.
    /// </summary>
    public int _MaxValue = 5; // メモリ数

    private int MaxValue { get { return _MaxValue - 1; } }

    // Start is called before the first frame update
    void Start()
    {
        // dotの画像ロード
        OnDot = AssetLoader.Load<Sprite>("option/ui_option_gauge_point_1");
        OffDot = AssetLoader.Load<Sprite>("option/ui_option_gauge_point_0");

        // dotの用意のため、dotを配置予定地の画像をProto_Panelに張り付けてく
        PrepairDots();
    }

    /// <summary>
    /// 数値変更
    /// </summary>
    /// <param name="value">数値</param>
    public void SetValue(int value)
    {
        Value = value;
        Vector3 scale = Fill.transform.localScale;
        // Example: Value 3 with MaxValue 4 gives an x scale of 0.75.
        scale.x = (float)Value / MaxValue;
        Fill.transform.localScale = scale;
        Debug.Log("Fill scale = " + scale.x);
        Vector3 IconPos = Icon.transform.localPosition;
        // Uses the fill's unscaled rect width times the scale. Example: width 400 at 0.75 gives
        // 300 - 124 = 176.
        IconPos.x = Fill.rectTransform.rect.width * scale.x - IconPosXOffset;
        Icon.transform.localPosition = IconPos;
        Debug.Log("Icon position x = " + IconPos.x);

        int length = (int)BackGround.rectTransform.sizeDelta.x;
        Debug.Log("length = " + length);
        for (int i = 0; i < DotLists.Count; i++)
        {
            Image dot = DotLists[i];
            // Dot i sits at step i+1 and is lit while that step is at most Value. Example: Value 2
            // lights dots 0 and 1.
            Sprite sprite = i + 1 <= Value ? OnDot : OffDot;
            // 伸縮影響しないようにローカル1,1,1で固定
            dot.transform.localScale = Vector3.one; 
            dot.sprite = sprite;
        }
    }

    /// <summary>
    /// 「Value / MaxValue」個のドットを並べる
    /// </summary>
    private void PrepairDots()
    {
        // Creates dots only for steps 1 to MaxValue-1, leaving out both ends. Example: _MaxValue 5
        // gives three dots at x = width*i/4 - 124 for i = 1, 2, 3.
        for (int i = 1; i < MaxValue; i++)
        {
            GameObject obj = new GameObject("dot_" + i);
            Image img = obj.AddComponent<Image>();
            img.rectTransform.sizeDelta = new Vector2(8, 8);
			float posx = Fill.rectTransform.rect.width * ((float)i / MaxValue) - IconPosXOffset;
			obj.transform.SetParent(DotParents.transform);
			// Set after SetParent, so the x offset is local to DotParents.
			img.transform.localPosition = new Vector3(posx,0,0);
			DotLists.Add(img);
        }
    }
}
