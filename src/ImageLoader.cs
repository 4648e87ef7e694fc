/*
 * Puts a sprite from AssetLoader on this object's UI Image. The name is chosen from the pad and
 * cursor flags once at Start and, when notChangeFlag is off, again every frame.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 画像読み込みクラス
/// </summary>
public class ImageLoader : BaseLoader {
	//---ローカル変数---
	private SavedataManager savedataManager;
	private InputManager inputManager;

	#region　毎フレーム処理
	void Start () {
		savedataManager = SavedataManager.GetSavedataManager();
		inputManager = InputManager.GetInputManager();
		// Input state is read before the first load, so the first image matches the current
		// controls.
		isPad = inputManager.IsButton;
		currentPad = isPad;
		currentHandType = inputManager.IsCursor;
		LoadImage();
	}

	void Update ()
	{
		isPad = inputManager.IsButton;
		currentPad = isPad;
		currentHandType = inputManager.IsCursor;
		if (notChangeFlag)
		{
			return;
		}

		// Reloads every frame; after the first success AssetLoader answers from its cache.
		LoadImage();
	}
	#endregion
	private void LoadImage()
	{
		Sprite loadSprite = null;

		// Choice order: a frozen choice or a pad uses SpriteName, cursor mode uses
		// SpriteName_Arrow, and anything else uses SpriteName_WASD.
		if (notChangeFlag)
		{
			loadSprite = AssetLoader.Load<Sprite>(GetPathString(pathGroup) + SpriteName);

		}
		//パッドがあるかどうか
		else if (currentPad)
		{
			loadSprite = AssetLoader.Load<Sprite>(GetPathString(pathGroup) + SpriteName);
		}
		//操作モードが手の形かどうか
		else if (currentHandType)
		{
			loadSprite = AssetLoader.Load<Sprite>(GetPathString(pathGroup) + SpriteName_Arrow);
		}
		//操作モードが手の形出ない時かどうか
		else if (!currentHandType)
		{
			loadSprite = AssetLoader.Load<Sprite>(GetPathString(pathGroup) + SpriteName_WASD);
		}
		Image myImage = transform.GetComponent<Image> ();
		// A failed load assigns null.
		myImage.sprite = loadSprite;
	}
}
