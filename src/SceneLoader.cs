/*
 * Loads scenes behind a full-screen fade, using a copy of the FadeCanvas prefab that outlives the
 * scene change and destroys itself when the fade-in ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/**
 * シーン読み込みの共通処理.
 */
public class SceneLoader: MonoBehaviour
{
    [SerializeField]
    private Canvas FadeCanvas;
    private float FadeOutDuration = 1.0f;
    private float FadeInDuration = 0.5f;

    /// <summary>
    /// Finds the loader by object name, then by the "(Clone)" name Unity gives instantiated copies;
    /// otherwise it instantiates the Resources prefab, whose Awake keeps it alive across loads.
    /// </summary>
    public static SceneLoader GetSceneLoader()
    {
        SceneLoader sceneLoader = null;
        GameObject managerObj = GameObject.Find("SceneLoader");
        if (managerObj != null)
        {
            sceneLoader = managerObj.GetComponent<SceneLoader>();
        }

        if (sceneLoader == null)
        {
            managerObj = GameObject.Find("SceneLoader(Clone)");
            if (managerObj != null)
            {
                sceneLoader = managerObj.GetComponent<SceneLoader>();
            }
        }


        if (sceneLoader == null)
        {
            sceneLoader = Instantiate((GameObject) Resources.Load("Prefabs/SceneLoader"))
                .GetComponent<SceneLoader>();
        }

        return sceneLoader;
    }
    
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void LoadSceneWithFade(string scene_name)
    {
        var fade_canvas = Instantiate(FadeCanvas);
        var fade = fade_canvas.GetComponentInChildren<Image>();
        DontDestroyOnLoad(fade_canvas);
        // The overlay fades to opaque over FadeOutDuration, the scene is swapped behind it, and it
        // fades back out over FadeInDuration before being destroyed.
        fade.DOFade(1.0f, FadeOutDuration).OnComplete(() =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene_name);
            fade.DOFade(0.0f, FadeInDuration).OnComplete(() =>
            {
                Destroy(fade_canvas.gameObject);
            });
        });
    }

    public void LoadSceneWithFadeForTitle(string scene_name)
    {
        var fade_canvas = Instantiate(FadeCanvas);
        var fade = fade_canvas.GetComponentInChildren<Image>();
        DontDestroyOnLoad(fade_canvas);
        
        // Starts fully opaque black instead of fading out, so the scene is swapped in at once and
        // revealed after a 0.25 s delay by a 2 s OutExpo fade.
        fade.color = new Color(0, 0, 0, 1);
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene_name);
        fade.DOFade(0f, 2f).OnComplete(() =>
        {
            Destroy(fade_canvas.gameObject);
        }).SetDelay(0.25f).SetEase(Ease.OutExpo);
    }
}
