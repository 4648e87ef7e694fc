/*
 * Runs a tabbed dialog. Pages added with SetTabList are switched with L and with R or Tab,
 * wrapping around, and only the selected page's object is active and gets input. Each time the
 * frame is enabled it goes back to the first tab, and it hides the arrow buttons when tab changes
 * are off. Each change plays the tab sound and swaps every tab between the on and off sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabDialogFrame : MonoBehaviour
{

	private Sprite TabSpriteOn;
	private Sprite TabSpriteOff;

	[SerializeField]
	private SpriteRenderer ArrowLeft;

	[SerializeField]
	private SpriteRenderer ArrowRight;

	private int TabNumber;

	public class TabDialogInner
	{

		public GameObject PageObject;
		public BaseTabPage PageScript;

		public SpriteRenderer TabSprite;
	}

	private List<TabDialogInner> TabList = new List<TabDialogInner>();

	private Vector3 PageDotPosBase = new Vector3(960, -910, -1f);
	private float DotPosInterval = 30f;

	public bool canTabChange = true;

	// Awake, not Start: OnEnable shows the tabs before Start when the frame is first activated.
	void Awake()
	{
		TabSpriteOn = AssetLoader.Load<Sprite>("option/ui_option_bar_1");
		TabSpriteOff = AssetLoader.Load<Sprite>("option/ui_option_bar_0");
	}

	void OnEnable()
	{
		if (!canTabChange)
		{
			transform.Find("btn_l").GetComponent<SpriteRenderer>().enabled = false;
			transform.Find("btn_r").GetComponent<SpriteRenderer>().enabled = false;
		}
		TabNumber = 0;
		ChangeTab();
	}

	public void SetTabList(TabDialogInner new_tab)
	{
		TabList.Add(new_tab);
	}

	public void UpdateWithInput(InputManager input_manager)
	{
		if (canTabChange)
		{
			if (input_manager.GetKeyDown(InputManager.Key.L))
			{
				// Adding Count before subtracting keeps the result non-negative: with 3 tabs, tab
				// 0 goes to (0+3-1)%3 = 2.
				TabNumber = (TabNumber + TabList.Count - 1) % TabList.Count;
				ChangeTab();
				return;
			}
			else if (input_manager.GetKeyDown(InputManager.Key.R) || input_manager.GetKeyDown(InputManager.Key.Tab))
			{
				TabNumber = (TabNumber + 1) % TabList.Count;
				ChangeTab();
				return;
			}
		}

		// Reached only when no tab change happened this call, so the page never sees the L or R
		// press that switched it.
		TabList[TabNumber].PageScript.UpdateWithInput(input_manager);
	}

	private void ChangeTab()
	{
		SoundManager.GetSoundManager().PlaySe(SeName.OptionTab);

		for (int i = 0; i < TabList.Count; i++)
		{
			TabList[i].PageObject.SetActive(i == TabNumber);
			// The size is saved and restored around the sprite swap, with sliced mode set, so each
			// tab keeps the size it had before the swap.
			Vector2 size = TabList[i].TabSprite.size;
			TabList[i].TabSprite.sprite = (i == TabNumber) ? TabSpriteOn : TabSpriteOff;
			TabList[i].TabSprite.size = size;
			TabList[i].TabSprite.drawMode = SpriteDrawMode.Sliced;
		}
	}

	public void ChangeArrow(bool is_first, bool is_last)
	{
		ArrowLeft.gameObject.SetActive(!is_first);
		ArrowRight.gameObject.SetActive(!is_last);
	}

}
