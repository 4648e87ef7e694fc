/*
 * Turns keyboard keys, joystick buttons and analog axes into one edge-detected state per logical
 * Key. Update polls every source once per frame, choosing the WASD or the arrow layout from saved
 * data, and pushes each result into a KeyInputState that keeps this frame's and last frame's
 * value. GetKey, GetKeyDown and GetKeyUp read those states. The wrapper helpers also record
 * whether the latest input came from a pad or the keyboard. GetInputManager finds or creates the
 * shared instance, which survives scene loads.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// ゲーム中の入力キーの一括管理
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Raw axis values read at the start of each Update: stick horizontal and vertical, pad
    /// horizontal and vertical, and the shared L/R trigger axis.
    /// </summary>
    private float lsh;
    private float lsv;
    private float dph;
    private float dpv;
    private float tri;
    /// <summary>
    /// True after a pad button press, any non-zero stick or trigger value, or a pad axis value of
    /// exactly ±1. False after a checked keyboard key goes down. Read through IsButton.
    /// </summary>
    private bool isPadInput;

    /// <summary>
    /// キーの状態(押されているか、押した瞬間かどうか)を記録するための構造体
    /// </summary>
    private struct KeyInputState
    {
        /// <summary>
        /// 現在の状態、isKeyDown関数などには使用せず、ログを見る、デバッグする場合は必要
        /// </summary>
        public bool nowPressed; 
        /// <summary>
        /// 前回(前のフレーム)の状態。キーを離した瞬間どうかを確かめる場合に使用可能
        /// </summary>
        public bool prePressed;

        // キーの状態を更新する
        public void Update(bool now_pressed)
        {
            // Each call shifts the current value into prePressed, so it must run once per key per
            // frame; a second call in the same frame would make a new press look already held.
            prePressed = nowPressed;
            nowPressed = now_pressed;
        }

        // キーを押した瞬間かどうかを調べる
        public bool GetKeyDown()
        {
            return nowPressed == true && prePressed == false;
        }
        // キーが押されているかどうか
        public bool GetKeyPressed()
        {
            // Requires both frames to be pressed, so this is false on the first frame of a press,
            // where only GetKeyDown is true, and true from the second frame on.
            return nowPressed == true && prePressed == true;
        }
        // キーを離した瞬間
        public bool GetKeyUp()
        {
            return nowPressed == false && prePressed == true;
        }
    }

    /// <summary>
    /// 使用するキーの一覧。Input.GetKeyなどの場合IntからKeyを判定する上に、どのキーかわからないため、列挙型で宣言。
    /// </summary>
    public enum Key
    {
        /// <summary> ↑, WまたはL_STICK_↑, D_PAD_↑ </summary>
        Up, 

        /// <summary> ←, AまたはL_STICK_←, D_PAD_← </summary>
        Left,

        /// <summary> →, DまたはL_STICK_→, D_PAD_→ </summary>
        Right,

        /// <summary> ↓, SまたはL_STICK_↓, D_PAD_↓ </summary>
        Down,

        /// <summary> エンター(Z,Enter), 決定, ボタン1 </summary>
        A,

        /// <summary> K, キャンセル, ボタン2 </summary>
        B,

        /// <summary> L, Hint, ボタン3 </summary>
        X,

        /// <summary> Yボタン (joystick button 3) </summary>
        Y,

        /// <summary> Esc, ボタン7 </summary>
        Plus,

        /// <summary> ボタン6 </summary>
        Minus,

        /// <summary> ボタン4, またはトリガーの正の入力 </summary>
        L,

        /// <summary> ボタン5, またはトリガーの負の入力 </summary>
        R,

        /// <summary> J または V </summary>
        SubA,

        /// <summary> H </summary>
        Hint,

        

        /// <summary> シーン切り替え用 </summary>
        Tab,

        /// <summary> 数字キー1 </summary>
        Key1,
        /// <summary> 数字キー2 </summary>
        Key2,
        /// <summary> 数字キー3 </summary>
        Key3,
        /// <summary> 数字キー4 </summary>
        Key4,
        /// <summary> 数字キー5 </summary>
        Key5,
        /// <summary> 数字キー6 </summary>
        Key6,
        /// <summary> 数字キー7 </summary>
        Key7,
        /// <summary> 数字キー8 </summary>
        Key8,
        /// <summary> 数字キー9 </summary>
        Key9,
        /// <summary> 数字キー10 </summary>
        Key10,
        

        /// <summary> 列挙型の最大値 </summary>
        MAX,
    }
    
    /// <summary>
    /// 全てのキーの状態が記録される配列
    /// </summary>
    KeyInputState[] keyInputStates = new KeyInputState[(int)Key.MAX];

    // デバッグ用のログを出力するかどうか。
    bool isShowInputLog = true;

    // シングルトン
    public static InputManager GetInputManager()
    {
        // 配置してあるシーンからインスタンスとの取得を試みる
        InputManager instance = null;
        // Searches by object name on every call rather than caching the instance, and
        // GameObject.Find only sees active objects.
        var managerObj = GameObject.Find("InputManager");
        if (managerObj != null)
        {
            instance = managerObj.GetComponent<InputManager>();
        }
        if (instance == null)
        {
            //「Clone」を含めた名前で探してみる
            managerObj = GameObject.Find("InputManager(Clone)");
            if (managerObj != null)
            {
                instance = managerObj.GetComponent<InputManager>();
            }
        }
        // それでもなかったら作る
        if (instance == null)
        {
            // Instantiate names the copy with the "(Clone)" suffix, so later calls find it through
            // the second lookup instead of creating another.
            instance = Instantiate(Resources.Load("Prefabs/InputManager") as GameObject).GetComponent<InputManager>();
        }

        return instance;
    }
    public bool IsButton
    {
        get {
            return isPadInput;
        }
    }
    public bool IsCursor
    {
        get
        {
            // Read from save data on every access.
            return SavedataManager.GetSavedataManager().GetArrowWASD();
        }
    }

    private void Awake()
    {
        // シーンをまたいでも破棄されないようにする
        DontDestroyOnLoad(this);

        // Every slot starts released in both frames, so no key reports down or up on the first
        // Update. The struct is copied into each of the Key.MAX slots.
        KeyInputState tmp_key_state = new KeyInputState();
        tmp_key_state.nowPressed = false;
        tmp_key_state.prePressed = false;
        // キーの数だけ初期化を行う。
        keyInputStates = System.Linq.Enumerable.Repeat(tmp_key_state, (int)Key.MAX).ToArray();
    }

    private void Update()
    {
        // アナログスティックの値を知るために使用。InputManagerGetStickTriggerで返されるのもの。
        lsh = Input.GetAxisRaw("L_Stick_H");
        lsv = Input.GetAxisRaw("L_Stick_V");

        // L/Rボタンの値を知るために使用。InputManagerGetStickTriggerで返されるのもの。
        tri = Input.GetAxisRaw("L_R_Trigger");

        // 十字キー(左右)の値を知るために使用。InputManagerGetDpadで返されるのもの。
        dph = Input.GetAxisRaw("D_Pad_H");
        // 十字キー(上下)の値を知るために使用。InputManagerGetDpadで返されるのもの。
        dpv = Input.GetAxisRaw("D_Pad_V");


        // キーバインドの情報を参照し、取得する。
        if (SavedataManager.GetSavedataManager().GetKeyBind())
        {
            // WASDのキーを設定。また、L/Rボタン、スティック、数字入力時も動作する。
            keyInputStates[(int)Key.Up].Update(InputManagerGetKeyWASD(KeyCode.W) || InputManagerGetStickTrigger(lsv) >= 0.6f || InputManagerGetDPad(dpv) >= 1);
            // Each line joins its sources with ||, so once an earlier source is true the later
            // helpers are skipped and do not mark pad input in that frame. The stick counts past
            // 0.6 in either direction; the pad counts only at exactly ±1.
            keyInputStates[(int)Key.Left].Update(InputManagerGetKeyWASD(KeyCode.A) || InputManagerGetStickTrigger(lsh) <= -0.6f || InputManagerGetDPad(dph) == -1);
            keyInputStates[(int)Key.Down].Update(InputManagerGetKeyWASD(KeyCode.S) || InputManagerGetStickTrigger(lsv) <= -0.6f || InputManagerGetDPad(dpv) == -1);
            keyInputStates[(int)Key.Right].Update(InputManagerGetKeyWASD(KeyCode.D) || InputManagerGetStickTrigger(lsh) >= 0.6f || InputManagerGetDPad(dph) == 1);
            keyInputStates[(int)Key.A].Update(InputManagerGetKeyWASD(KeyCode.Space) || InputManagerGetKeyWASD(KeyCode.Return) || InputManagerGetButton("joystick button 0"));
            keyInputStates[(int)Key.B].Update(InputManagerGetKeyWASD(KeyCode.K) || InputManagerGetButton("joystick button 1"));
            keyInputStates[(int)Key.X].Update(InputManagerGetKeyWASD(KeyCode.L) || InputManagerGetButton("joystick button 2"));
            keyInputStates[(int)Key.Y].Update(InputManagerGetButton("joystick button 3"));
            keyInputStates[(int)Key.Plus].Update(InputManagerGetKeyWASD(KeyCode.Escape) || InputManagerGetButton("joystick button 7"));
            keyInputStates[(int)Key.Minus].Update(InputManagerGetButton("joystick button 6"));
            // Any non-zero trigger value presses L when positive or R when negative, so the
            // trigger never presses both in one frame.
            keyInputStates[(int)Key.L].Update(InputManagerGetButton("joystick button 4") || InputManagerGetStickTrigger(tri) > 0.0f);
            keyInputStates[(int)Key.R].Update(InputManagerGetButton("joystick button 5") || InputManagerGetStickTrigger(tri) < 0.0f);
            keyInputStates[(int)Key.SubA].Update(InputManagerGetKeyWASD(KeyCode.J));
            keyInputStates[(int)Key.Hint].Update(InputManagerGetKeyWASD(KeyCode.H));
            keyInputStates[(int)Key.Tab].Update(InputManagerGetKeyWASD(KeyCode.Tab));
        }
        else
        {
            // ↑←↓→ と空白キーが上ボタン～Aボタンに対応。
            keyInputStates[(int)Key.Up].Update(InputManagerGetKeyArrow(KeyCode.UpArrow) || InputManagerGetStickTrigger(lsv) >= 0.6f || InputManagerGetDPad(dpv) >= 1);
            // Arrow layout: arrow keys move, Z or Return confirms, X is B, C is X, and V is SubA.
            // Escape, H, Tab and all pad inputs match the WASD layout.
            keyInputStates[(int)Key.Left].Update(InputManagerGetKeyArrow(KeyCode.LeftArrow) || InputManagerGetStickTrigger(lsh) <= -0.6f || InputManagerGetDPad(dph) == -1);
            keyInputStates[(int)Key.Down].Update(InputManagerGetKeyArrow(KeyCode.DownArrow) || InputManagerGetStickTrigger(lsv) <= -0.6f || InputManagerGetDPad(dpv) == -1);
            keyInputStates[(int)Key.Right].Update(InputManagerGetKeyArrow(KeyCode.RightArrow) || InputManagerGetStickTrigger(lsh) >= 0.6f || InputManagerGetDPad(dph) == 1);
            keyInputStates[(int)Key.A].Update(InputManagerGetKeyArrow(KeyCode.Z) || InputManagerGetKeyArrow(KeyCode.Return) || InputManagerGetButton("joystick button 0"));
            keyInputStates[(int)Key.B].Update(InputManagerGetKeyArrow(KeyCode.X) || InputManagerGetButton("joystick button 1"));
            keyInputStates[(int)Key.X].Update(InputManagerGetKeyArrow(KeyCode.C) || InputManagerGetButton("joystick button 2"));
            keyInputStates[(int)Key.Y].Update(InputManagerGetButton("joystick button 3"));
            keyInputStates[(int)Key.Plus].Update(InputManagerGetKeyArrow(KeyCode.Escape) || InputManagerGetButton("joystick button 7"));
            keyInputStates[(int)Key.Minus].Update(InputManagerGetButton("joystick button 6"));
            keyInputStates[(int)Key.L].Update(InputManagerGetButton("joystick button 4") || InputManagerGetStickTrigger(tri) > 0.0f);
            keyInputStates[(int)Key.R].Update(InputManagerGetButton("joystick button 5") || InputManagerGetStickTrigger(tri) < 0.0f);
            keyInputStates[(int)Key.SubA].Update(InputManagerGetKeyArrow(KeyCode.V));
            keyInputStates[(int)Key.Hint].Update(InputManagerGetKeyArrow(KeyCode.H));
            keyInputStates[(int)Key.Tab].Update(InputManagerGetKeyArrow(KeyCode.Tab));
        }

        
        
        // Key1 to Key9 map to the consecutive codes Alpha1 to Alpha9 by adding one at each step,
        // and on Key10 the code switches to Alpha0, giving the top row 1 to 9 then 0. This needs
        // Key1 to Key10 to stay consecutive in the enum. These reads do not touch the pad flag.
        KeyCode key_code = KeyCode.Alpha1; // 1が割り当てられている.

        for (int key_int = (int)Key.Key1; key_int <= (int)Key.Key10; key_int++)
        {
            if(key_int == (int)Key.Key10) // 10の時は0を割り当てる
            {
                key_code = KeyCode.Alpha0; // 0が割り当てられている
            }
            keyInputStates[key_int].Update(Input.GetKey(key_code));
            key_code = (KeyCode)((int)key_code + 1); // 次の数字キー(Alpha2など)に進める

        }

        if (isShowInputLog)
        {
            // index counts along the array, which follows the order of Key, so the cast names the
            // pressed key.
            int index = 0;
            foreach(KeyInputState key in keyInputStates)
            {
                if (key.GetKeyDown())
                {
                    InputLog("key down " + (Key)index);
                }
                index++;
            }
        }
    }

    public bool GetKey(Key key)
    {
        // Indexed by the enum value, so passing Key.MAX is out of range and throws.
        return keyInputStates[(int)key].GetKeyPressed();
    }

    public bool GetKeyDown(Key key)
    {
        return keyInputStates[(int)key].GetKeyDown();
    }

    public bool GetKeyUp(Key key)
    {
        return keyInputStates[(int)key].GetKeyUp();
    }

    /// <summary>
    /// ログの表示、非表示を切り替える。(代入のみ)
    /// </summary>
    /// <param name="is_show"></param>
    public void SetShowInputLog(bool is_show)
    {
        isShowInputLog = is_show;
    }

    /// <summary>
    /// ログ(文字列)を出力する。isShowInputLogがfalseの状態で実行しても出力はしない。
    /// </summary>
    /// <param name="log">出力する文字列(単体のみ)</param>
    private void InputLog(string log)
    {
        if (isShowInputLog)
        {
            Debug.Log(log);
        }
    }
    public bool InputManagerGetKeyArrow(KeyCode key)
    {
        // The keyboard helpers clear the pad flag only on the frame a key goes down, but return
        // whether the key is held.
        if (Input.GetKeyDown(key))
        {
            isPadInput = false;
        }
        return Input.GetKey(key);
    }
    public bool InputManagerGetKeyWASD(KeyCode key)
    {
        if (Input.GetKeyDown(key))
        {
            isPadInput = false;
        }
        return Input.GetKey(key);
    }
    public bool InputManagerGetButton(string buttonName)
    {
        if(Input.GetButtonDown(buttonName))
        {
            isPadInput = true;
        }
        return Input.GetButton(buttonName);
    }
    public float InputManagerGetStickTrigger(float axisValue)
    {
        // Any non-zero value, however small, marks pad input. The value itself is returned
        // unchanged for the caller's threshold.
        if (axisValue > 0.0f || axisValue < 0.0f)
        {
            isPadInput = true;
        }
        return axisValue;
    }
    public float InputManagerGetDPad(float axisValue)
    {
        // Only a full ±1 marks pad input here, so partial pad axis values leave the flag as it
        // was.
        if (axisValue == 1.0f || axisValue == -1.0f)
        {
            isPadInput = true;
        }
        return axisValue;
    }
}
