/*
 * Holds shared inspector settings for components that pick an image by name: a folder group, one
 * name per input style, and a flag that freezes the choice. GetPathString turns the group into a
 * folder prefix for AssetLoader paths, and subclasses keep the pad and cursor flags current.
 */
using UnityEngine;
public abstract class BaseLoader: MonoBehaviour {
	[SerializeField]
	protected PathGroup pathGroup;		//画像のパス指定
	[SerializeField, Header("操作方法で変更がある場合はチェック外す")]
	protected bool notChangeFlag = true;	//画像の切り替えを行うかどうか
	[SerializeField, Space(15)]
	protected string SpriteName = string.Empty;		//切り替える画像の名前
	[SerializeField, Header("操作方法で変更がなければ何も入力しなくていい")]
	protected string SpriteName_Arrow = string.Empty;        //切り替える画像の名前
	[SerializeField, Header("操作方法で変更がなければ何も入力しなくていい")]
	protected string SpriteName_WASD = string.Empty;        //切り替える画像の名前
	/// <summary>
	/// ImageLoader and SpriteLoader overwrite this from input, so the inspector value does not last
	/// past Start.
	/// </summary>
	[SerializeField]
	protected bool isPad = false;
	protected int handTypeKey;
	/// <summary>
	/// Input state copied each frame and read by the subclasses' load step.
	/// </summary>
	protected bool currentPad = false;
	protected bool currentHandType = false;

	protected enum PathGroup
	{
		Title,
		Start,
		Howto,
		Ingame,
		Switch_btn,
		Option,
		Common,
		/// <summary>
		/// All, like any value without a case, maps to an empty prefix.
		/// </summary>
		All
	}
	//フォルダ名取得
	protected string GetPathString(PathGroup group)
	{
		string path = string.Empty;

		// Howto with SpriteName btn gives the path howto/btn.
		switch (group)
		{
			case PathGroup.Title:
				path = "title/";
				break;
			case PathGroup.Start:
				path = "start/";
				break;
			case PathGroup.Howto:
				path = "howto/";
				break;
			case PathGroup.Ingame:
				path = "ingame/";
				break;
			case PathGroup.Switch_btn:
				path = "switch_btn/";
				break;
			case PathGroup.Option:
				path = "option/";
				break;
			case PathGroup.Common:
				path = "common/";
				break;
			default:
				break;
		}

		return path;
	}
}
