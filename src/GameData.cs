using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// セーブデータ系のやつで使うかも
/// </summary>
public class GameData : MonoBehaviour {

    /// <summary>
    /// ゲーム言語設定
    /// </summary>
    SystemLanguage language;

    /// <summary>
    /// カーソルの移動量の微調整
    /// ゲームパッド推奨
    /// </summary>
    int cursorInterval;

    /// <summary>
    /// テーマ選択
    /// </summary>
    int themeNum;

    /// <summary>
    /// BGM音量
    /// </summary>
    byte bgmBolume;

    /// <summary>
    /// SE音量
    /// </summary>
    byte seBolume;

    /// <summary>
    /// ベストタイム記録
    /// 難易度ごとに1枚と2枚を格納する
    /// </summary>
    List<ushort> bestTimes;

    /// <summary>
    /// ベストスコア記録
    /// 難易度ごとに1枚と2枚を格納する
    /// </summary>
    List<ushort> bestScores;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
