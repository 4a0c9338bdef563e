using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// GameManager's level rule (CaculateLevel) as the class ranking shows it: the game windows open
/// ClassEndWindow at the end of a class song and send it "InitData" 1.
/// </summary>
[Collection("UI")]
public class GameManagerTests
{
    private class GameWindow : IMsgSender { }

    [Fact]
    public void TheClassRankingShowsEachStudentsLevelFromTheirTotalPoints()
    {
        UIManager ui = BaseUIWindowTests.StartCanvas();
        GameManager manager = GameManager.Instance;
        // Level 1 from 0 points; level n needs n * 100 more to reach n + 1 (100 → 2, 300 → 3, 600 → 4).
        manager.classRankList.Clear();
        manager.classRankList.Add(new ClassRankInfo { token = "t1", name = "Ann", totalIntegral = 350, score = 980 });
        manager.classRankList.Add(new ClassRankInfo { token = "t2", name = "Bob", totalIntegral = 100, score = 870 });
        manager.classRankList.Add(new ClassRankInfo { token = "t3", name = "Cid", totalIntegral = 99, score = 760 });
        manager.classRankList.Add(new ClassRankInfo { token = "t4", name = "Dee", totalIntegral = 600, score = 650 });

        ui.ShowUIWindow(WindowName.ClassEndWindow.ToString());
        new GameWindow().SendEvent(WindowName.ClassEndWindow, "InitData", 1);

        Transform window = ui.GetWindowByName("ClassEndWindow").transform;
        string[] rows = new string[4];
        for (int i = 0; i < 4; i++)
            rows[i] = window.Find("grid/t" + (i + 1) + "/name").GetComponent<Text>().text;
        Assert.Equal(new[] { "Lv.3 Ann", "Lv.2 Bob", "Lv.1 Cid", "Lv.4 Dee" }, rows);
        // The first three also stand on the podium.
        Assert.Equal("Lv.3", window.Find("frontRank/1/level").GetComponent<Text>().text);
        Assert.Equal("Bob", window.Find("frontRank/2/name").GetComponent<Text>().text);
        manager.classRankList.Clear();
    }
}
