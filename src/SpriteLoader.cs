/*
 * Makes the same sprite choice as ImageLoader, but assigns the result to this object's
 * SpriteRenderer instead of a UI Image.
 */
using UnityEngine;

/// <summary>
/// 画像読み込みクラス
/// </summary>
public class SpriteLoader : BaseLoader {

	//---ローカル変数---
	private SavedataManager savedataManager;
	private InputManager inputManager;

	#region 毎フレーム処理
	void Start ()
	{
		savedataManager = SavedataManager.GetSavedataManager();
		inputManager = InputManager.GetInputManager();
		// Input state is read before the first load, so the first sprite matches the current
		// controls.
		isPad = inputManager.IsButton;
		currentPad = isPad;
		currentHandType = inputManager.IsCursor;
		LoadSprite();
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
		// Runs every frame when notChangeFlag is off; repeated paths come from AssetLoader's
		// cache.
		LoadSprite();
	}
	#endregion
	private void LoadSprite()
	{
		Sprite loadSprite = null;

		// A frozen choice or a pad uses SpriteName, cursor mode uses SpriteName_Arrow, and
		// anything else uses SpriteName_WASD.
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

		SpriteRenderer spriteRenderer = transform.GetComponent<SpriteRenderer>();
		// The renderer's size is saved before the sprite change and written back after it, so the
		// drawn dimensions stay those set before the swap.
		Vector2 size = spriteRenderer.size;
		spriteRenderer.sprite = loadSprite;
		spriteRenderer.size = size;
	}
}
