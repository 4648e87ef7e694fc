/*
 * Runs the tutorial gate before play. Start plays the in-game music, loads the themed background
 * and opens a dialog. Its callback shows the how-to panel, and its negative callback goes straight
 * to the game. Update sends input to whichever of the dialog or the how-to panel is active.
 * GotoGameScene fades in the bottom canvas, ten dummy cards and a face-down deck card, rotates the
 * deck, saves the tutorial as finished and loads GamePlay.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class TutorialScene : MonoBehaviour
{
    private InputManager inputManager;

    [SerializeField]
    private SpriteRenderer BackGround;

    [SerializeField]
    private ConfirmationDialog ConfirmationDialog;

    [SerializeField]
    private HowToPlayScene howToPlay;
    [SerializeField]
    private GameObject howToObject;

    [SerializeField]
    private CanvasGroup       BottomCanvas;

	[SerializeField]
    private GameObject FooterCanvas;
    /// <summary>
    /// Built with new in Start rather than taken from FooterCanvas.
    /// </summary>
    private FooterCanvasController FooterController;

    private const float  BottomFadeInDuration  = 0.5f;
    /// <summary>
    /// This delay is shared by the bottom canvas, the dummy cards and the deck card, so all of them
    /// start fading in together.
    /// </summary>
    private const float  BottomFadeInDelay     = 0.25f;
    private const float  DeckImageRotateDuration = 0.2f;

    // Use this for initialization
    void Start()
    {
		SoundManager.GetSoundManager().PlayBgm(BgmName.InGame, true);

        inputManager = InputManager.GetInputManager();
        inputManager.SetShowInputLog(false);

        FooterController = new FooterCanvasController();

        int themeNo = SavedataManager.GetSavedataManager().GetTheme();
        // For example, theme 2 gives "set_2/ui_ingame_bg_0".
        string bgPath = "set_" + themeNo + "/ui_ingame_bg_0";
		BackGround.sprite = AssetLoader.Load<Sprite>(bgPath);

        ConfirmationDialog.SetText(TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Ingame, "first_dialog_title"),
                                   TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Ingame, "first_dialog_body"));
        
        ConfirmationDialog.gameObject.SetActive(true);

        // The how-to panel becomes active here, and from the next frame Update watches for the
        // keys that close it.
        ConfirmationDialog.callback = () =>
        {
            howToObject.SetActive(true);
            howToPlay.IsInGame = true;
        };

        ConfirmationDialog.negativeCallback = () => 
        {
            SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);
            GotoGameScene();
        };

        // Update only reaches the how-to branch once the dialog's GameObject is inactive, so the
        // dialog has to deactivate itself after a choice.
        ConfirmationDialog.CloseAfterAction = true;

        ConfirmationDialog.IsAlreadyInput = false;
        ConfirmationDialog.IsTutorial = true;
        ConfirmationDialog.SetDefaultCursorYes();

        FooterController.ChangeBtnText(
                                TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Common, "footer_decide"),
                                TextManager.GetText(LanguageManager.GetSystemLanguage(), TextManager.Scene.Footer, "tutorial_cancel"));
        FooterController.ChangeDescriptionFreeText(string.Empty);
    }

    // Update is called once per frame
    void Update()
    {
		if( ConfirmationDialog.gameObject.activeInHierarchy )
        {
            ConfirmationDialog.UpdateIfActive();
            // Returning here means a key that closes the dialog and opens the how-to panel in the
            // same frame cannot also close that panel.
            return;
        }

        if( howToObject.activeInHierarchy )
        {
            // Any one of these five keys leaves the panel.
            if( inputManager.GetKeyDown(InputManager.Key.A) ||
                inputManager.GetKeyDown(InputManager.Key.B) ||
                inputManager.GetKeyDown(InputManager.Key.Plus) ||
                inputManager.GetKeyDown(InputManager.Key.Minus) ||
                inputManager.GetKeyDown(InputManager.Key.SubA) )
            {
                SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);
                CloseHowToGame();
            }
            
            // When neither the dialog nor the panel is active, for example during the deck
            // animation, Update does nothing.
            return;
        }
    }

    private void GotoGameScene()
    {
        // とりあえずデッキが置かれる経由する
        // その前の下地作りをするため、処理をかます
        PrepairGameScene();

        // 遷移前に山札を表示しておく
        int themeNo = SavedataManager.GetSavedataManager().GetTheme();
        // For example, theme 3 gives "set_3/CardSet_3".
        string cardSetPath = "set_" + themeNo + "/CardSet_" + themeNo;
        var cardSprites = AssetLoader.Load<CardSprites>(cardSetPath);

        // resourceのカードオブジェクトを取ってくる
		var resourceObject = AssetLoader.Load<Card>("ingame/Card");
        // The sprites are set on the loaded resource before it is instantiated, ahead of the
        // SetFaceUp call.
        resourceObject.cardSprites = cardSprites;
        var card = Instantiate(resourceObject);

        card.SetFaceUp(false);
        card.SetPosition(1717, 940);
		// The high sorting order draws the deck above sprites with a lower order.
		card.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 5000;
        // 徐々にalpha値上げて、終わったら回して遷移
		card.sr.color = new Color(1,1,1,0);
		card.sr.DOFade(1.0f, BottomFadeInDuration).
		 SetDelay(BottomFadeInDelay).
		OnComplete(() =>
		{
			card.transform.DORotateQuaternion(Quaternion.AngleAxis(30, new Vector3(0.0f,0.0f,1.0f)), DeckImageRotateDuration).
			OnComplete(()=>
		    {
				// The finished flag is saved only after the rotation completes, right before the
				// load.
				SavedataManager.GetSavedataManager().SetFinishTutorial(true);
				SceneManager.LoadScene("GamePlay");
		    });
		});

    }

    private void CloseHowToGame()
    {
        howToObject.SetActive(false);
        SoundManager.GetSoundManager().PlaySeInterrupt(SeName.SystemCancel);
        GotoGameScene();
    }

    private void PrepairGameScene()
    {
		FooterCanvas.SetActive(false);
		BottomCanvas.DOFade(1.0f, BottomFadeInDuration).
		SetDelay(BottomFadeInDelay);

		// Instantiating the SpriteRenderer clones its whole GameObject and returns the clone's
		// component.
		var dummyCardSpriteR = AssetLoader.Load<GameObject>("ingame/DummyCard").GetComponent<SpriteRenderer>();
		for(int i = 0 ; i < 10 ; i++){
			var cardSpriteR = Instantiate(dummyCardSpriteR);
            cardSpriteR.name = "Dummy_" + i;
			// Gives a row at y -155, with x running from 123 for i=0 to 1797 for i=9 in steps of
			// 186.
			cardSpriteR.gameObject.transform.position = new Vector3(123 + i * 186,-155,0.0f);
			cardSpriteR.color = new Color(1,1,1,0);
			cardSpriteR.DOFade(1.0f, BottomFadeInDuration).
			SetDelay(BottomFadeInDelay);
		}
    }
}
