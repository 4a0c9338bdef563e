/*
 * Tracks one participant's running score, hit counts, combos and correction entries during a
 * ranked session.
 */
using System.Collections.Generic;
using UnityEngine;
public class ClassRankInfo
{
    public string token;
    public string headNumber;
    public string name;
    public int score;
    public int perfect;
    public int good;
    public int miss;
    public int combo;
    public int currentCombo;
    public int totalIntegral;
    public List<CorrectionInfo> correct = new List<CorrectionInfo>();

    /// <summary>
    /// Resets the per-round counters and empties correct, while token, headNumber, name and
    /// totalIntegral keep their values.
    /// </summary>
    public void Init()
    {
        score = 0;
        perfect = 0;
        good = 0;
        miss = 0;
        combo = 0;
        currentCombo = 0;
        correct.Clear();
    }
}
