/// <summary>
/// 界面名字
/// </summary>
public enum WindowName
{
    /// <summary>
    /// Values are implicit from 0 in declared order: StartWindow is 0, GameOverWindow 8,
    /// LoginWindow 21, and DelaySetWindow, the last, 89.
    /// </summary>
    StartWindow,
    MainWindow,
    LoadingWindow,
    TasteGameWindow,
    PromotionGameWindow,
    DrumGameWindow,

    /// <summary>
    /// Inserting a member here renumbers every window below it and changes any integer stored or
    /// compared for a later window.
    /// </summary>
    BaseLessonWindow,               //大关课程
    BaseSkillWindow,                //基础技巧

    GameOverWindow,                 //歌曲结算界面
    PauseWindow,                    //暂停窗口

    LDCourseWindow,                 //活动课程
    CourseWindow,                   //课程

    CollectTipWindow,               //收藏对话框

    SearchWindow,                    //查找界面

    PersonalWindow,                 //个人中心

    LevelConditionWindow,           //晋级条件
    LevelEndWindow,                 //晋级结算
    LevelModeWindow,                 //晋级模式
    LevelRecordWindow,              //晋级纪录
    LevelRuleWindow,                 //晋级规则
    LevelRankWindow,                 //晋级排行

    LoginWindow,                    //登录界面

    StudyRecordWindow,              //学习记录界面
    ReportCardWindow,               //练琴报告界面
    MyResultWindow,                 //我的成绩界面

    SongLibraryWindow,               //歌曲库

    LessonWindow,                    //课程界面
    VideoWindow,                    //视频的课程界面

    WaitWindow,                     // 等待的界面
    TipsWindow,                     // 提示的界面
    LessonTipWindow,                // 视频课程提示

    VipTipsWindow,                  // VIP提示

    /// <summary>
    /// HomeworkWindow is 32, and the homework screens run in sequence through HomeworkEndWindow at
    /// 36.
    /// </summary>
    HomeworkWindow,                 // 闯关作业

    HomeWorkSongWindow,             // 作业歌曲选择

    HomeworkStartWindow,            // 作业开始

    HomeworkDetailWindow,           // 作业练习详情

    HomeworkEndWindow,              // 作业结算界面

    ABWindow,                       //  AB段使用

    MyCollectWindow,                // 我的收藏

    RegisterWindow,                 // 完善注册信息

    TeaHomeworkWindow,              // 教师作业界面

    CreateClassWindow,              // 创建班级功能

    StudentWindow,                  // 学生列表

    TeaCheckWindow,                 //  老师检查

    EditHomeworkWindow,             //  编辑作业

    EditSongWindow,                 // 编辑歌曲

    TeaStudentCheckWindow,          // 老师端检查学生列表

    TeaHomeworkDetailWindow,        // 老师端审核練習情況

    SelectSongWindow,               // 选择歌曲

    MyInvitationWindow,             // 我的邀请界面

    WithDrawWindow,                 // 可提现界面

    InvitationRulerWindow,          // 邀请规则界面

    InvitationShareWindow,           // 邀请分享界面

    /// <summary>
    /// ShareWindow is 53, distinct from InvitationShareWindow at 52 just above it.
    /// </summary>
    ShareWindow,                     // 分享界面

    MyShopWindow,                    // 个人商城商品

    OrderformWindow,                 // 购买商品后的详情

    PayWindow,                       // 支付的付款界面

    /// <summary>
    /// PKWindow through PKEndWindow take the values 57 to 60.
    /// </summary>
    PKWindow,                       //  PK界面

    PKNormalWindow,                 // PK地方的普通游戏界面

    PKRecordWindow,                 // PK战绩

    PKEndWindow,                     // PK结束

    DailyTaskWindow,                 // DailyTask每日任务

    DirectWindow,                    // 直播

    FreeWindow,                      // 自由模式

    SetModulerWindow,                // 设置模块

    SpeedWindow,                    // 速度训练

    VideoClassWindow,               // 新版课视频

    WisdomClassWindow,              // 智慧云教室

    ShowPartWindow,                 // 上课显示学生列表

    LocalClassRoomWindow,           // 本地教室

    SetClassRoomWindow,             // 设置教室

    /// <summary>
    /// ClassMenuWindow is 71, and the ClassRoomWindow entries follow at 73 to 75.
    /// </summary>
    ClassMenuWindow,                //新版课程模式

    ClassEndWindow,                 //新版课程模式结束

    ClassRoomWindow,                //智慧教室

    ClassRoomRecordWindow,          //智慧教室练谱记录

    ClassRoomRecordDetailWindow,    //智慧教室练谱记录详情

    ClassSelectWindow,              //鼓手教室模块选择

    TeacherTrainWindow,             //教师培训

    GradeWindow,                    // 年级选择

    TrainSelectWindow,              //教师培训模块选择

    ErrorCorrectionWindow,          // 纠错界面

    CorrectStudentWindow,           // 老师端纠错

    ShareLibraryWindow,             // 分享曲库界面

    UploadVideoWindow,              // 分享上传视频界面

    ShareSearchWindow,              //  搜索界面

    PerformWindow,                  // 音乐会界面

    /// <summary>
    /// BlueToothWindow is 86; new windows go after DelaySetWindow so existing values stay fixed.
    /// </summary>
    BlueToothWindow,                //蓝牙设备列表

    DrumSetWindow,                  //蓝牙设备连接

    ScreenShotWindow,               // 截图分享

    DelaySetWindow,                 // 延时设置
}
