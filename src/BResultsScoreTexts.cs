/*
 * Counts the score label up from zero after the results curtains open, then celebrates a new best.
 * Start stores and saves any new best before waiting, then tweens from 0 to the score, with
 * updateScoreText redrawing the label. Scores above 9 play one long tick clip and count over its
 * length; scores of 9 or less play a single tick per step. Near the end of the count it reports
 * the score and, for a record, plays a cheer, a shake, particles and an announcer line.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BResultsScoreTexts : MonoBehaviour
{
    public Text ScoreText;
    public Text BestText;

    public AudioClip ScoreTickSound;
    public AudioClip ScoreTickSingleSound;
    public AudioClip AnnouncerHighScoreVO;
    public AudioClip CrowdCheerSound;
    public ParticleSystem NewRecordPfx;

    private float scoreTickTime;
    private const int threshholdToPlaySingleTick = 9;
    private bool isNewRecord;
    private int oldScoreLabelValue;
    private uint currentScore;

    private IEnumerator Start()
    {
        currentScore = ScoreManager.CurrentScore;
        ScoreText.text = "SCORE: 0";
        // BEST first shows the old value; it switches to the new best only during the record
        // animation.
        BestText.text = "BEST: " + ScoreManager.BestScore;

        // The best is saved before any wait, so it is kept even if the screen closes before the
        // count-up ends.
        if (ScoreManager.CurrentScore > ScoreManager.BestScore)
        {
            ScoreManager.BestScore = ScoreManager.CurrentScore;
            SaveLoadManager.Save();
            isNewRecord = true;
        }

        yield return new WaitForSeconds(BResultsCallback.WaitForCurtainsTime);

        if (currentScore > threshholdToPlaySingleTick)
        {
            BAudioManager.Instance.CreateAndPlayAudio(ScoreTickSound, false, 0.6f, AudioType.Sfx, 0);
            scoreTickTime = ScoreTickSound.length;
        }
        else
        {
            // For example, a score of 5 with a 0.2 s tick gives 5 × 0.2 × 0.9 = 0.9 s, slightly
            // shorter than five ticks back to back.
            scoreTickTime = (currentScore * ScoreTickSingleSound.length) * 0.9f;
        }

        iTween.ValueTo(ScoreText.gameObject, iTween.Hash("from", 0, "to", (int)currentScore, "time", scoreTickTime, "onupdatetarget", gameObject, "onupdate", "updateScoreText"));
        // Waiting only 95% of the count-up time lets the record effects start just before the
        // label reaches the final score.
        yield return new WaitForSeconds(scoreTickTime * 0.95f);

        BGameCenterManager.ReportScore();
        if (isNewRecord)
        {
            AudioSource cheerAS = BAudioManager.Instance.CreateAndPlayAudio(CrowdCheerSound, false, 0f, AudioType.Sfx, 0);
            iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", 0.7f, "time", 0.4f));
            iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", 0f, "time", cheerAS.clip.length - 0.4f, "delay", 0.4f));

            iTween.ShakeRotation(BestText.gameObject, iTween.Hash("z", 10f, "time", 0.5f));
            // BEST grows to 1.25× in 0.15 s, its text changes to the new value while it is
            // enlarged, and it then eases back to 1× over 0.5 s.
            iTween.ScaleTo(BestText.gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", 0.15f, "easetype", iTween.EaseType.easeInQuad));
            yield return new WaitForSeconds(0.15f);

            NewRecordPfx.Play(true);

            BestText.text = "BEST: " + ScoreManager.BestScore;
            iTween.ScaleTo(BestText.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
            yield return new WaitForSeconds(0.3f);

            BAudioManager.Instance.CreateAndPlayAudio(AnnouncerHighScoreVO, false, 0.7f, AudioType.Sfx, 0);
        }
    }

    private void updateScoreText(float _value)
    {
        int score = (int)_value;
        // The tween reports many values for each integer, so the label and tick change only when
        // the whole number changes. Because oldScoreLabelValue starts at 0, no tick plays for 0.
        if (oldScoreLabelValue != score)
        {
            ScoreText.text = "SCORE: " + score;

            if (currentScore <= threshholdToPlaySingleTick)
            {
                BAudioManager.Instance.CreateAndPlayAudio(ScoreTickSingleSound, false, 0.6f, AudioType.Sfx, 0);
            }

            oldScoreLabelValue = score;
        }
    }
}
