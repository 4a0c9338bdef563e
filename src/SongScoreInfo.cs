/*
 * Score summary for one song play. Init zeroes the counters and blanks recordId so the object can
 * be reused.
 */
using UnityEngine;
public class SongScoreInfo {
    public int songScore;
    public int missCount;
    public int comboCount;
    public int totleScore;
    public string recordId;

    public void Init() {
        songScore = 0;
        missCount = 0;
        comboCount = 0;
        totleScore = 0;
        recordId = string.Empty;
    }
}
