/*
 * Shows a score and an elapsed play clock on UI texts. The clock runs only between StartTimeCount
 * and StopTimeCount: Update adds frame time and redraws minutes and seconds when the whole second
 * changes. AddScore keeps the score at zero or above and redraws it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameDisplay : MonoBehaviour
{
    [SerializeField] Text scoreText;
    [SerializeField] Text minuteText;
    [SerializeField] Text secondText;
    [SerializeField] Text RedoText;
    [SerializeField] Text DealText;

    float time;
    /// <summary>
    /// Starts at -1 so that Floor(-1) differs from Floor(time) on the first counted frame, which
    /// forces a redraw.
    /// </summary>
    float prevTime = -1;
    int score = 500;
    bool isTimeStop = true;

    // Start is called before the first frame update
    void Start()
    {
        UpdateScore();
        UpdateTime();
    }

    // Update is called once per frame
    void Update()
    {
        if (isTimeStop) return;
        time += Time.deltaTime;
        // Refreshes the text when the whole second changes, so the displayed seconds lag by at
        // most a frame.
        if (Mathf.Floor(prevTime) != Mathf.Floor(time))
        {
            UpdateTime();
            prevTime = time;
        }
    }

    public void AddScore(int delta_score)
    {
        score += delta_score;
        if (score < 0)
        {
            score = 0;
        }
        UpdateScore();
    }

    public int GetScore()
    {
        return score;
    }

    public float GetPrevTime()
    {
        return prevTime;
    }

    public void StartTimeCount()
    {
        isTimeStop = false;
    }

    public void StopTimeCount()
    {
        isTimeStop = true;
    }

    void UpdateTime()
    {
        // Example: time 125.7 gives second 5.7, shown as "05", and minute 2.095, shown as "02".
        // Minutes stop at 99.
        float second = time % 60;
        float minute = time / 60;
        secondText.text = (second < 10) ? ("0" + Mathf.Floor(second)) : Mathf.Floor(second).ToString();
        if (minute > 99)
        {
            minute = 99;
        }
        minuteText.text = (minute < 10) ? ("0" + Mathf.Floor(minute)) : Mathf.Floor(minute).ToString();
    }

    void UpdateScore()
    {
        scoreText.text = score.ToString();
    }
}
