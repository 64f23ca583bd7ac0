/*
 * Computes a stage's final score and star rating from StageData. Init must run first to load the
 * score and star tables and to seed the running score with startScore. CalculateScore adds three
 * parts: a time part that shrinks as elapsed time nears maxTime, a skill part for unused skills,
 * and a fixed amount per bonus item. The result is floored at 0. CalculateStar compares a separate
 * star score, which falls with game seconds and skills used, against the two- and three-star
 * thresholds.
 */
using NorriLix;
using UnityEngine;

public class Score : MonoBehaviour
{
    float score;

    float starScore;

    StageData.ScoreData scoreData;

    StageData.StarData starData;

    public void Init()
    {
        var data = GameManager.Instance.stage.StageData;
        scoreData = data.score;
        starData = data.star;
        starScore = starData.maxStarScore;
        score = scoreData.startScore;
    }

    /// <summary>
    /// This is integer division: 1000 spread over 3 skills gives 333. A totalSkillCnt of 0 throws.
    /// </summary>
    public int GetScorePerSkill(int totalSkillCnt) => scoreData.maxSkillScore / totalSkillCnt;

    // total score that player play
    // skillUsed : number of skill used
    // totalSkillCnt : number of skill total that played provided
    public int CalculateScore(int skillUsed, int totalSkillCnt, int bonusItemCnt)
    {
        // For example, maxTimeScore 1000, maxTime 60 and 15 s elapsed adds 1000 * 45 / 60 = 750.
        // Past maxTime this part turns negative.
        score += scoreData.maxTimeScore * ((scoreData.maxTime - (Time.time - GameManager.Instance.stage.StartTime)) / scoreData.maxTime);

        // Skipped when no skills were provided, which avoids dividing by zero.
        if (totalSkillCnt != 0)
        {
            score += scoreData.maxSkillScore * ((float)(totalSkillCnt - skillUsed) / totalSkillCnt);
        }

        score += scoreData.bonusItemScore * bonusItemCnt;

        if (score < 0) score = 0;

        // The float is truncated toward zero, so 750.9 returns 750.
        return (int)score;
    }

    #region Star
    int star = 1;

    public int CalculateStar(int skillUsed)
    {
        float starScore = CalculateStarScore(skillUsed);

        if (starScore >= starData.threeStarScore)
        {
            star = 3;
        }
        else if (starScore >= starData.twoStarScore)
        {
            star = 2;
        }
        else
        {
            star = 1;
        }

        Debug.Log("starscore : " + starScore);

        return star;
    }

    public float CalculateStarScore(int skillUsed)
    {
        // For example, maxStarScore 100 with 20 s at 1 per second and 2 skills at 10 each gives
        // 100 - 20 - 20 = 60.
        return starData.maxStarScore - (GameManager.Instance.stage.gameSec * starData.starScoreReducePerSec) - (skillUsed * starData.starScoreReduceWhenUseSkill);
    }
    #endregion
}
