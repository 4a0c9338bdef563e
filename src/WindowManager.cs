/*
 * Builds the lookup tables for UI windows. InitWindowInfo first fills two marker tables, one of
 * windows marked as not jumping and one of windows marked as not closing. It then maps each
 * WindowName, as its enum text, to a path under 'window/' and returns that map. Keys are ToString
 * results, so lookups must use the same text. Both methods use Dictionary.Add, so InitWindowInfo
 * can run only once per instance; a second call throws at the first duplicate key.
 */
using System.Collections.Generic;

public class WindowManager : Singleton<WindowManager> {
    /// <summary>
    /// This is private; callers reach it only through the dictionary InitWindowInfo returns, which
    /// is this same object, so changes a caller makes show up here too.
    /// </summary>
    private Dictionary<string, string> dicWindowInfo = new Dictionary<string, string>();

    //不跳转UI界面
    public Dictionary<string, string> dicNotJumpWindow = new Dictionary<string, string>();
    /// <summary>
    /// Every entry here maps to 'notClose', and every entry in dicNotJumpWindow maps to 'notJump',
    /// so only the set of keys carries information.
    /// </summary>
    public Dictionary<string, string> dicNotCloseWindow = new Dictionary<string, string>();
    /// <summary>
    /// 1080屏幕返回按钮的偏移: screens subtract it from their back button when
    /// GameManager.screenRatio is ratio1080 (nothing sets that in this version, so it stays zero).
    /// </summary>
    public UnityEngine.Vector3 pos1080;

    /// <summary>
    /// Returns the live map, not a copy. A WindowName member with no line here has no key: the
    /// indexer on the result throws for it and TryGetValue returns false. Adding a window takes one
    /// Add line with a name not used before.
    /// </summary>
    public Dictionary<string,string> InitWindowInfo()
    {
        // This runs before any window path is added, so if it throws on a repeat call, none of the
        // lines below run.
        AddNotJumpWindow();

        //推广谱
        dicWindowInfo.Add(WindowName.PromotionGameWindow.ToString(), "window/PromotionGameWindow");

        //体验谱
        dicWindowInfo.Add(WindowName.TasteGameWindow.ToString(), "window/TasteGameWindow");

        //课程谱
        dicWindowInfo.Add(WindowName.CourseWindow.ToString(), "window/CourseWindow");

        // From here through DelaySetWindow, each window sits directly under 'window/'.
        dicWindowInfo.Add(WindowName.GameOverWindow.ToString(), "window/GameOverWindow");

        dicWindowInfo.Add(WindowName.LDCourseWindow.ToString(), "window/LDCourseWindow");

        dicWindowInfo.Add(WindowName.LessonWindow.ToString(), "window/LessonWindow");

        dicWindowInfo.Add(WindowName.LoadingWindow.ToString(), "window/LoadingWindow");

        dicWindowInfo.Add(WindowName.SongLibraryWindow.ToString(), "window/SongLibraryWindow");

        dicWindowInfo.Add(WindowName.MyResultWindow.ToString(), "window/MyResultWindow");

        dicWindowInfo.Add(WindowName.DrumGameWindow.ToString(), "window/DrumGameWindow");

        dicWindowInfo.Add(WindowName.ReportCardWindow.ToString(), "window/ReportCardWindow");

        dicWindowInfo.Add(WindowName.SearchWindow.ToString(), "window/SearchWindow");

        dicWindowInfo.Add(WindowName.StudyRecordWindow.ToString(), "window/StudyRecordWindow");

        dicWindowInfo.Add(WindowName.VideoWindow.ToString(), "window/VideoWindow");

        dicWindowInfo.Add(WindowName.MyCollectWindow.ToString(), "window/MyCollectWindow");

        dicWindowInfo.Add(WindowName.RegisterWindow.ToString(), "window/RegisterWindow");

        dicWindowInfo.Add(WindowName.PersonalWindow.ToString(), "window/PersonalWindow");

        dicWindowInfo.Add(WindowName.StartWindow.ToString(), "window/StartWindow");

        dicWindowInfo.Add(WindowName.LoginWindow.ToString(), "window/LoginWindow");

        dicWindowInfo.Add(WindowName.MainWindow.ToString(), "window/MainWindow");

        // PauseWindow, WaitWindow and TipsWindow registered here also appear in the marker tables
        // filled by AddNotJumpWindow.
        dicWindowInfo.Add(WindowName.PauseWindow.ToString(), "window/PauseWindow");

        dicWindowInfo.Add(WindowName.CollectTipWindow.ToString(), "window/CollectTipWindow");

        dicWindowInfo.Add(WindowName.WaitWindow.ToString(), "window/WaitWindow");

        dicWindowInfo.Add(WindowName.TipsWindow.ToString(), "window/TipsWindow");

        dicWindowInfo.Add(WindowName.VipTipsWindow.ToString(), "window/VipTipsWindow");

        dicWindowInfo.Add(WindowName.ABWindow.ToString(), "window/ABWindow");

        dicWindowInfo.Add(WindowName.TeacherTrainWindow.ToString(), "window/TeacherTrainWindow");

        dicWindowInfo.Add(WindowName.GradeWindow.ToString(), "window/GradeWindow");

        dicWindowInfo.Add(WindowName.TrainSelectWindow.ToString(), "window/TrainSelectWindow");

        dicWindowInfo.Add(WindowName.ErrorCorrectionWindow.ToString(), "window/ErrorCorrectionWindow");

        dicWindowInfo.Add(WindowName.CorrectStudentWindow.ToString(), "window/CorrectStudentWindow");

        dicWindowInfo.Add(WindowName.PerformWindow.ToString(), "window/PerformWindow");

        dicWindowInfo.Add(WindowName.BlueToothWindow.ToString(), "window/BlueToothWindow");

        dicWindowInfo.Add(WindowName.DrumSetWindow.ToString(), "window/DrumSetWindow");

        dicWindowInfo.Add(WindowName.ScreenShotWindow.ToString(), "window/ScreenShotWindow");

        dicWindowInfo.Add(WindowName.DelaySetWindow.ToString(), "window/DelaySetWindow");

        // The six level-mode windows share the 'window/LevelMode/' folder.
        dicWindowInfo.Add(WindowName.LevelConditionWindow.ToString(), "window/LevelMode/LevelConditionWindow");

        dicWindowInfo.Add(WindowName.LevelEndWindow.ToString(), "window/LevelMode/LevelEndWindow");

        dicWindowInfo.Add(WindowName.LevelModeWindow.ToString(), "window/LevelMode/LevelModeWindow");

        dicWindowInfo.Add(WindowName.LevelRecordWindow.ToString(), "window/LevelMode/LevelRecordWindow");

        dicWindowInfo.Add(WindowName.LevelRuleWindow.ToString(), "window/LevelMode/LevelRuleWindow");

        dicWindowInfo.Add(WindowName.LevelRankWindow.ToString(), "window/LevelMode/LevelRankWindow");

        // Fourteen homework windows, HomeworkDetailWindow through SelectSongWindow, sit under
        // 'window/Homework/'.
        dicWindowInfo.Add(WindowName.HomeworkDetailWindow.ToString(), "window/Homework/HomeworkDetailWindow");

        dicWindowInfo.Add(WindowName.HomeworkWindow.ToString(), "window/Homework/HomeworkWindow");

        dicWindowInfo.Add(WindowName.HomeWorkSongWindow.ToString(), "window/Homework/HomeWorkSongWindow");

        dicWindowInfo.Add(WindowName.HomeworkStartWindow.ToString(), "window/Homework/HomeworkStartWindow");

        dicWindowInfo.Add(WindowName.HomeworkEndWindow.ToString(), "window/Homework/HomeworkEndWindow");

        dicWindowInfo.Add(WindowName.TeaHomeworkWindow.ToString(), "window/Homework/TeaHomeworkWindow");

        dicWindowInfo.Add(WindowName.CreateClassWindow.ToString(), "window/Homework/CreateClassWindow");

        dicWindowInfo.Add(WindowName.StudentWindow.ToString(), "window/Homework/StudentWindow");

        dicWindowInfo.Add(WindowName.TeaCheckWindow.ToString(), "window/Homework/TeaCheckWindow");

        dicWindowInfo.Add(WindowName.EditHomeworkWindow.ToString(), "window/Homework/EditHomeworkWindow");

        dicWindowInfo.Add(WindowName.EditSongWindow.ToString(), "window/Homework/EditSongWindow");

        dicWindowInfo.Add(WindowName.TeaStudentCheckWindow.ToString(), "window/Homework/TeaStudentCheckWindow");

        dicWindowInfo.Add(WindowName.TeaHomeworkDetailWindow.ToString(), "window/Homework/TeaHomeworkDetailWindow");

        dicWindowInfo.Add(WindowName.SelectSongWindow.ToString(), "window/Homework/SelectSongWindow");

        // Five invitation windows, ShareWindow included, sit under 'window/Invitation/'.
        dicWindowInfo.Add(WindowName.MyInvitationWindow.ToString(), "window/Invitation/MyInvitationWindow");

        dicWindowInfo.Add(WindowName.WithDrawWindow.ToString(), "window/Invitation/WithDrawWindow");

        dicWindowInfo.Add(WindowName.InvitationShareWindow.ToString(), "window/Invitation/InvitationShareWindow");

        dicWindowInfo.Add(WindowName.InvitationRulerWindow.ToString(), "window/Invitation/InvitationRulerWindow");

        dicWindowInfo.Add(WindowName.ShareWindow.ToString(), "window/Invitation/ShareWindow");

        // MyShopWindow, OrderformWindow and PayWindow return to the top 'window/' folder.
        dicWindowInfo.Add(WindowName.MyShopWindow.ToString(), "window/MyShopWindow");

        dicWindowInfo.Add(WindowName.OrderformWindow.ToString(), "window/OrderformWindow");

        dicWindowInfo.Add(WindowName.PayWindow.ToString(), "window/PayWindow");

        // Four PK windows sit under 'window/PK/'.
        dicWindowInfo.Add(WindowName.PKWindow.ToString(), "window/PK/PKWindow");

        dicWindowInfo.Add(WindowName.PKNormalWindow.ToString(), "window/PK/PKNormalWindow");

        dicWindowInfo.Add(WindowName.PKRecordWindow.ToString(), "window/PK/PKRecordWindow");

        dicWindowInfo.Add(WindowName.PKEndWindow.ToString(), "window/PK/PKEndWindow");

        // These are top-level again through ShowPartWindow; BaseSkillWindow here is the name
        // BaseSkillGameObject looks up through UIManager.
        dicWindowInfo.Add(WindowName.BaseLessonWindow.ToString(), "window/BaseLessonWindow");

        dicWindowInfo.Add(WindowName.BaseSkillWindow.ToString(), "window/BaseSkillWindow");

        dicWindowInfo.Add(WindowName.DailyTaskWindow.ToString(), "window/DailyTaskWindow");

        dicWindowInfo.Add(WindowName.DirectWindow.ToString(), "window/DirectWindow");

        dicWindowInfo.Add(WindowName.FreeWindow.ToString(), "window/FreeWindow");

        dicWindowInfo.Add(WindowName.SetModulerWindow.ToString(), "window/SetModulerWindow");

        dicWindowInfo.Add(WindowName.SpeedWindow.ToString(), "window/SpeedWindow");

        dicWindowInfo.Add(WindowName.VideoClassWindow.ToString(), "window/VideoClassWindow");

        dicWindowInfo.Add(WindowName.WisdomClassWindow.ToString(), "window/WisdomClassWindow");

        dicWindowInfo.Add(WindowName.ShowPartWindow.ToString(), "window/ShowPartWindow");

        // Eight classroom windows sit under 'window/ClassRoom/'.
        dicWindowInfo.Add(WindowName.LocalClassRoomWindow.ToString(), "window/ClassRoom/LocalClassRoomWindow");

        dicWindowInfo.Add(WindowName.SetClassRoomWindow.ToString(), "window/ClassRoom/SetClassRoomWindow");

        dicWindowInfo.Add(WindowName.ClassMenuWindow.ToString(), "window/ClassRoom/ClassMenuWindow");

        dicWindowInfo.Add(WindowName.ClassEndWindow.ToString(), "window/ClassRoom/ClassEndWindow");

        dicWindowInfo.Add(WindowName.ClassRoomWindow.ToString(), "window/ClassRoom/ClassRoomWindow");

        dicWindowInfo.Add(WindowName.ClassRoomRecordWindow.ToString(), "window/ClassRoom/ClassRoomRecordWindow");

        dicWindowInfo.Add(WindowName.ClassRoomRecordDetailWindow.ToString(), "window/ClassRoom/ClassRoomRecordDetailWindow");

        dicWindowInfo.Add(WindowName.ClassSelectWindow.ToString(), "window/ClassRoom/ClassSelectWindow");

        // The last three are top-level; new entries can go anywhere, because lookup by key does
        // not depend on insertion order.
        dicWindowInfo.Add(WindowName.ShareLibraryWindow.ToString(), "window/ShareLibraryWindow");

        dicWindowInfo.Add(WindowName.ShareSearchWindow.ToString(), "window/ShareSearchWindow");

        dicWindowInfo.Add(WindowName.UploadVideoWindow.ToString(), "window/UploadVideoWindow");

        return dicWindowInfo;
    }


    /// <summary>
    /// Fills both marker tables. WaitWindow, TipsWindow and ScreenShotWindow appear in both.
    /// PauseWindow and PerformWindow are marked only as not jumping, and SelectSongWindow,
    /// ClassSelectWindow and DailyTaskWindow only as not closing.
    /// </summary>
    private void AddNotJumpWindow()
    {
        dicNotJumpWindow.Add(WindowName.WaitWindow.ToString(),"notJump");
        dicNotJumpWindow.Add(WindowName.TipsWindow.ToString(),"notJump");
        dicNotJumpWindow.Add(WindowName.PauseWindow.ToString(), "notJump");
        dicNotJumpWindow.Add(WindowName.PerformWindow.ToString(),"notJump");
        dicNotJumpWindow.Add(WindowName.ScreenShotWindow.ToString(),"notJump");

        // Each table checks duplicates only within itself, so a name may appear in both tables or
        // in just one.
        dicNotCloseWindow.Add(WindowName.WaitWindow.ToString(), "notClose");
        dicNotCloseWindow.Add(WindowName.TipsWindow.ToString(),"notClose");
        dicNotCloseWindow.Add(WindowName.SelectSongWindow.ToString(), "notClose");
        dicNotCloseWindow.Add(WindowName.ClassSelectWindow.ToString(),"notClose");
        dicNotCloseWindow.Add(WindowName.DailyTaskWindow.ToString(),"notClose");
        dicNotCloseWindow.Add(WindowName.ScreenShotWindow.ToString(), "notClose");


    }
}
