/*
 * Plays a splash sequence that fades two logos in and out, then loads the title scene. fade_num is
 * the step: 0 fades in logo 0, 1 fades it out, 2 fades in logo 1, 3 fades it out, and 4 loads
 * Title. Update starts a step once whenever changeFlag is set, and NextAction advances the step
 * and sets the flag. Each tween's completion sets wait_num and either schedules NextAction through
 * delayNextAction or calls it directly. A, B, X or Y pressed while a logo is fully shown skips the
 * rest of its hold.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DontDestroyOnLoadScene : MonoBehaviour {

    private InputManager input;
    [SerializeField] private Image logo_0, logo_1;

    Tweener now_tween;
    Ease ease = Ease.Linear;
    int fade_num = 0, wait_num = 0;
    System.Action[] fade_arr = new System.Action[2];
    bool changeFlag = true, skipFlag;

    const float interval = 0.3f, fadeTime = 0.3f, waitTime = 2.5f;

    Color start_end = new Color(1, 1, 1, 0),
        center = new Color(1, 1, 1, 1);

    void Awake()
    {
        // Finds the InputManager object by name; it must be in the scene when Awake runs.
        input = GameObject.Find("InputManager").GetComponent<InputManager>();
    }

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {

		if (input.GetKeyDown (InputManager.Key.A) ||
			input.GetKeyDown (InputManager.Key.B) ||
			input.GetKeyDown (InputManager.Key.X) ||
			input.GetKeyDown (InputManager.Key.Y)) {
			// Presses count only during a hold (wait_num 1 or 3); during fades they are ignored.
			switch (wait_num) {
			case 1:
				NextAction ();
				// Stopping by name only cancels coroutines started by name, which is how both
				// holds are started.
				StopCoroutine ("delayNextAction");
				// Moving wait_num on keeps a second press in the same hold from advancing again.
				wait_num = 2;
                    // Makes Fadeout0 go on to the next logo without its interval wait.
                    skipFlag = true;
				break;
			case 3:
				NextAction ();
				StopCoroutine ("delayNextAction");
				wait_num = 4;
				break;
			}
		}

        // The flag makes each step's fade start once per NextAction, not on every frame.
        if (changeFlag)
        {
            switch (fade_num)
            {
                case 0:
                    logo_0.color = start_end; Fadein0();
                    break;
                case 1:
                    logo_0.color = center; Fadeout0();
                    break;
                case 2:
                    // Logo 0 is set fully transparent again before logo 1 fades in.
                    logo_0.color = start_end;
                    logo_1.color = start_end; Fadein1();
                    break;
                case 3:
                    logo_1.color = center; Fadeout1();
                    break;
                case 4:
                    GoToTitle();
                    break;
            }
            changeFlag = false;
        }
    }

	void Fadein0()
	{
        logo_0.color = start_end;

        now_tween = logo_0.DOFade (1.0f, fadeTime).SetEase (ease)
			.OnComplete (delegate() {
				wait_num = 1;
				StartCoroutine ("delayNextAction", waitTime);
			});
	}

	void Fadeout0()
	{
		now_tween = logo_0.DOFade (0f, fadeTime)
			.SetEase (ease)
			.OnComplete (delegate() {
				wait_num = 2;
                // After a skipped hold the gap before logo 1 is dropped; otherwise the 0.3 second
                // interval runs first.
                if (!skipFlag) StartCoroutine (delayNextAction(interval));
                else NextAction ();
                skipFlag = false;
            });
	}

	void Fadein1()
    {
        now_tween = logo_1.DOFade (1.0f, fadeTime)
			.SetEase (ease)
			.OnComplete (delegate() {
				wait_num = 3;
				StartCoroutine ("delayNextAction", waitTime);
			});
	}

	void Fadeout1()
	{
        now_tween = logo_1.DOFade (0f, fadeTime)
			.SetEase (ease)
			.OnComplete (delegate() {
				wait_num = 4;
				NextAction();
			});
	}

	void GoToTitle()
	{
		SceneLoader.GetSceneLoader().LoadSceneWithFadeForTitle("Title");
	}

	IEnumerator delayNextAction(float delay)
	{
		// Realtime waiting is not slowed or paused by Time.timeScale.
		yield return new WaitForSecondsRealtime (delay);
		NextAction ();
	}

    private void NextAction()
    {
        changeFlag = true;
        fade_num++;
    }
}
