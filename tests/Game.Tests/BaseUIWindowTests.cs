using UnityEngine;
using Xunit;

/// <summary>The tests that share UIManager and the start canvas, one at a time.</summary>
[CollectionDefinition("UI", DisableParallelization = true)]
public class UICollection { }

/// <summary>
/// Shows the game's own windows through UIManager, as BaseUIWindow.OpenUIWindow and CloseUIWindow do,
/// on the start scene's canvas.
/// </summary>
[Collection("UI")]
public class BaseUIWindowTests
{
    /// <summary>
    /// UIManager on scene 0's canvas: a root GameStart whose child Canvas is tagged _TagCanvas and holds
    /// the Normal, Fixed, PopUp and ScriptManager layers. GameStart keeps that root over scene loads
    /// (UIManager is made once: a second one would fill WindowManager's tables twice). The menus belong
    /// to the login scene, so the active scene is set to it and showing them asks for no scene load.
    /// </summary>
    internal static UIManager StartCanvas()
    {
        if (GameObject.FindGameObjectWithTag("_TagCanvas") == null)
        {
            GameObject root = new GameObject("GameStart");
            Object.DontDestroyOnLoad(root);
            GameObject canvas = new GameObject("Canvas");
            canvas.transform.SetParent(root.transform, false);
            canvas.tag = "_TagCanvas";
            foreach (string layer in new[] { "Normal", "Fixed", "PopUp", "ScriptManager" })
                new GameObject(layer).transform.SetParent(canvas.transform, false);
        }
        Engine.ActiveSceneIndex = (int)LGameScene.Login;
        return UIManager.GetInstance();
    }

    [Fact]
    public void AHideOtherWindowHidesTheOthersAndOnCloseShowsOnlyTheNeverClosedOnesAgain()
    {
        UIManager ui = StartCanvas();
        // Two Normal-mode windows on the Fixed layer; ClassSelectWindow is one WindowManager never closes.
        ui.ShowUIWindow(WindowName.DelaySetWindow.ToString());
        ui.ShowUIWindow(WindowName.ClassSelectWindow.ToString());
        BaseUIWindow delay = ui.GetWindowByName("DelaySetWindow");
        BaseUIWindow classSelect = ui.GetWindowByName("ClassSelectWindow");
        Assert.Equal("Fixed", delay.transform.parent.name);
        Assert.True(delay.gameObject.activeSelf && classSelect.gameObject.activeSelf);

        // CourseWindow is HideOther: it hides and forgets the other windows, but not the never-closed one.
        ui.ShowUIWindow(WindowName.CourseWindow.ToString());
        BaseUIWindow course = ui.GetWindowByName("CourseWindow");
        Assert.Equal("Normal", course.transform.parent.name);
        Assert.True(course.gameObject.activeSelf);
        Assert.Equal(WindowName.CourseWindow, GameManager.Instance.ChooseWindowName);
        Assert.False(delay.gameObject.activeSelf);
        Assert.False(ui.WindowIsShow("DelaySetWindow"));
        Assert.True(classSelect.gameObject.activeSelf);

        // Closed (CloseUIWindow closes the window of its own class name): the windows still tracked are
        // shown again; DelaySetWindow stays hidden until a screen opens it again, as back buttons do.
        ui.CloseUIWindows(course.GetType().ToString());
        Assert.False(course.gameObject.activeSelf);
        Assert.True(classSelect.gameObject.activeSelf && ui.WindowIsShow("ClassSelectWindow"));
        Assert.False(delay.gameObject.activeSelf);
        ui.ShowUIWindow(WindowName.DelaySetWindow.ToString());
        Assert.True(delay.gameObject.activeSelf);
    }
}
