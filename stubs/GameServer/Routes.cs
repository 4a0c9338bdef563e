// Stand-in for the game's server: the table of path -> handler, one handler for each path that the client posts to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace MidaFenServer
{
    public partial class GameServer
    {
        Dictionary<string, Func<Req, JsonObject>> routes;

        /// <summary>Paths that need no token.</summary>
        static readonly HashSet<string> open = new HashSet<string> { "notice/apkVersionInfo", "login/login", "login/registerUser", "login/resetPassword", "login/code" };

        void InitRoutes()
        {
            routes = new Dictionary<string, Func<Req, JsonObject>>
            {
                // notice / login / heartbeat
                // apkVersion: the current build (seed.json); state "2": a notice that lets no one start (forcedNotes), shown instead of the version notes
                ["notice/apkVersionInfo"] = q => Ok(new
                {
                    apkVersion = seed.notice.apkVersion, state = seed.notice.forcedNotes.Count > 0 ? "2" : "1",
                    noticeContent = (seed.notice.forcedNotes.Count > 0 ? seed.notice.forcedNotes : seed.notice.versionNotes).Select(c => new { content = c })
                }),
                ["notice/contentUpdateInfo"] = q => Ok(new { contentTime = seed.notice.contentTime, noticeContent = seed.notice.contentNotes.Select(c => new { content = c }) }),
                ["notice/messageInfo"] = q => Ok(new { serviceInfo = seed.notice.messages.Select(m => new { information = m.information, type = m.type }) }),
                ["login/login"] = Login,
                ["login/loginOut"] = q => { q.User.tempNumber = null; return Ok(new { serviceInfo = new { state = 1 } }); },
                ["login/userFeeInfo"] = q => Ok(new { serviceInfo = new { vipState = VipState(q.User), ldCoin = q.User.ldCoin, vipEndTime = q.User.vipEnd?.ToString("yyyy-MM-dd") ?? "", vipResidueTime = VipDays(q.User) } }),
                ["login/registerUser"] = Register,
                ["login/resetPassword"] = q =>
                {
                    Account a = accounts.FirstOrDefault(x => x.account == q.S("phone"));
                    if (a == null || (q.User != null && q.User != a) || !CheckSms(q.S("phone"), q.S("number"))) return Fail("400", "验证码错误");
                    a.password = q.S("password");
                    return Ok();
                },
                ["login/code"] = SendCode,
                ["login/changeHead"] = q => { q.User.headNumber = q.S("headNumber"); return Ok(); },
                // "1" this login is current, "2" the account logged in elsewhere since, "0" (ignored by the client) logged out
                ["heartBeat/heartBeat"] = q => Ok(new { serverInfo = new { state = q.User.tempNumber == null ? "0" : q.User.tempNumber == q.S("tempNumber") ? "1" : "2" } }),

                // course, song and video catalogue
                ["course/ldCourseName"] = q => Ok(new
                {
                    serviceInfo = (seed.courses.FirstOrDefault(c => c.courseId == q.I("courseId"))?.groups ?? new List<Group>())
                        .Select(g => new { courseId = g.courseId, courseName = g.courseName, courseInfo = g.items.Select(i => new { itemId = i.itemId, itemName = i.itemName }) })
                }),
                ["course/musicStyle"] = q => Ok(new { serviceInfo = seed.styles.Select(s => new { musicId = s.musicId, musicName = s.musicName }) }),
                ["song/getSong"] = q =>
                {
                    int level = q.I("courseId");
                    // ids 1-5 are the library's level lists; every other id is a style, course item, grade or list named in the song's levels
                    return Paged(seed.songs.Where(s => level >= 1 && level <= 5 ? s.levels.Count > 0 && s.songLevel == level : s.levels.Contains(level)), q, (s, i) => SongRow(s, q.User, level));
                },
                ["song/songDifficulty"] = q => Paged(seed.songs.Where(s => s.levels.Count > 0 && s.songLevel == q.I("difficulty")), q, (s, i) => SongRow(s, q.User, s.levels[0])),
                // the client types letters ("请输入歌曲首字母"): a song matches when its songKey (the first letters of its name) holds them, or its name does
                ["song/searchSong"] = q => Paged(seed.songs.Where(s => s.levels.Count > 0 && (s.songKey.Contains(q.S("songName") ?? "", StringComparison.OrdinalIgnoreCase)
                    || s.songName.Contains(q.S("songName") ?? "", StringComparison.OrdinalIgnoreCase))), q, (s, i) => SongRow(s, q.User, s.levels[0])),
                ["song/songRank"] = SongRank,
                ["video/videoCatalog"] = q =>
                {
                    Func<Course, object> row = c => new { courseId = c.courseId, courseState = !c.vipOnly || Vip(q.User) ? 1 : 2, courseName = c.courseName };
                    return Ok(new { courseInfo = seed.courses.Select(row), videoInfo = seed.videoCourses.Select(row) });
                },
                // covers on this server (picture/...); isUpdate 1 = to be downloaded, as VideoClassInfo's default
                ["video/videoClassInfo"] = q => Ok(new
                {
                    serviceInfo = seed.videos.Where(v => v.courseId == q.I("courseId"))
                        .Select(v => new { videoId = v.videoId, videoName = v.videoName, videoUrl = v.videoUrl, videoPic = "http://127.0.0.1:" + Port + "/" + v.videoPic, pictureName = v.pictureName, isUpdate = 1 })
                }),

                // plays, fee, records, correction
                ["records/saveRecord"] = q => q.S("studyRecordId") == null ? StartPlay(q, 0) : EndPlay(q, q.I("studyRecordId"), q.I("totleScore")),
                ["records/fee"] = q => q.I("type") == 1 ? Ok(new { ldCoin = q.User.ldCoin, state = PlayState(q.User) }) : Ok(new { ldCoin = q.User.ldCoin }),
                ["records/recordsInfo"] = q => Paged(Ended(q.User).Where(r => r.classId == 0).OrderByDescending(r => r.end), q, (r, i) => new
                {
                    songName = SongName(r.songId, r.studyType), studyTime = Time(r.start), timeLength = (r.end.Value - r.start).ToString(@"mm\:ss"), learnType = r.studyType,
                    score = r.score, totalScore = r.totalScore, recordId = r.correct.Count > 0 ? r.id : 0, songId = r.songId, speed = r.speed.ToString(), share = r.share
                }),
                ["records/reportCard"] = ReportCard,
                ["records/errorCorrection"] = q => Ok(new { serviceInfo = Corrections(records.FirstOrDefault(r => r.id == q.I("recordId"))?.correct) }),
                ["records/studentInfo"] = q => Paged(accounts.Where(a => a.role == "student" && a.organizationId == q.User.organizationId
                        && a.name.Contains(q.S("name") ?? "") && a.account.Contains(q.S("account") ?? "")), q,
                    (a, i) => new { index = i - 1, token = a.token, name = a.name, account = a.account, time = Time(Ended(a).Select(r => r.end.Value).DefaultIfEmpty(a.joinTime).Max()) }),

                // favourites
                ["collect/getCollectInfo"] = Collect,
                ["collect/collectClassInfo"] = q => Ok(new { serviceInfo = FoldersOf(q.User).Select(f => new { collectClassName = f.name, collectClassId = f.id }) }),
                ["collect/addOrDeleteCollectClass"] = EditFolder,
                ["collect/collectSongInfo"] = q => Paged(favourites.Where(f => f.account == q.User.account && f.folderId == q.I("collectClassId")).Select(f => SongOf(f.songId)).Where(s => s != null),
                    q, (s, i) => SongRow(s, q.User, q.I("collectClassId")), "songSumPage"),   // courseId: the folder, which the game pages by
                ["collect/editSongCollectClassInfo"] = q =>
                {
                    Favourite f = favourites.FirstOrDefault(x => x.account == q.User.account && x.songId == q.I("songId"));
                    if (f == null || !FoldersOf(q.User).Any(x => x.id == q.I("collectClassId"))) return Fail("400", "failure");
                    f.folderId = q.I("collectClassId");
                    return Ok();
                },

                // level mode
                // the user's own figures and the board under customInfo, the next level under gameInfo (none when all are passed)
                ["levelMode/levelMode"] = q =>
                {
                    var mine = LevelsOf(q.User).Where(l => l.pass != null).ToList();
                    int rank = LevelBoard().FindIndex(x => x.a == q.User) + 1;
                    return Ok(new
                    {
                        isRanking = rank > 0 ? 1 : 0,
                        customInfo = new { score = LevelScore(q.User), rank, num = LevelsPassed(q.User), success = mine.Count(l => l.pass == true), lose = mine.Count(l => l.pass == false), total = mine.Count, userName = q.User.name, headNumber = q.User.headNumber }
                    });
                },
                ["levelMode/levelModeRank"] = q => Paged(LevelBoard(), q,
                    (x, i) => new { rank = i, score = x.score, num = LevelsPassed(x.a), userName = x.a.name, headNumber = x.a.headNumber, level = Level(x.a.totalIntegral) }, rowsKey: "customInfo"),
                ["levelMode/levelModeRecord"] = q => Paged(LevelsOf(q.User).Where(l => l.pass != null).OrderByDescending(l => l.time), q, (l, i) => new
                {
                    num = l.gameNum, name = l.gameName ?? "", date = Time(l.time), score = l.score.ToString(), miss = l.miss, perfect = l.perfect, isPass = l.pass == true ? "True" : "False"
                }),
                ["levelMode/levelModeCondition"] = q =>
                {
                    LevelMode next = seed.levelModes.OrderBy(m => m.num).FirstOrDefault(m => !LevelsOf(q.User).Any(l => l.gameNum == m.num && l.pass == true));
                    return next == null ? Ok() : Ok(new { gameInfo = new { num = next.num, levelModeId = next.songId, name = SongName(next.songId), condition = "得分率达到" + next.passRate + "%", prompt = next.prompt, state = next.state } });
                },
                ["levelMode/saveLevelMode"] = SaveLevel,

                // student homework
                ["stuHomework/homeworkList"] = q => Paged(homeworks.Where(h => ClassOf(h)?.students.Contains(q.User.account) == true).OrderByDescending(h => h.id), q, (h, i) => new
                {
                    className = ClassOf(h).name, homeworkId = h.id, teacherName = NameOf(h.teacher), completedTime = h.completedTime,
                    isCompleted = Done(h, q.User.account) ? 1 : h.deadline < Now ? 3 : 2, homeworkDescribe = h.sendword
                }),
                ["stuHomework/homeworkDetail"] = q => Ok(new
                {
                    serviceInfo = (homeworks.FirstOrDefault(h => h.id == q.I("homeworkId"))?.songs ?? new List<HwSong>()).Select((s, i) => new
                    {
                        index = (i + 1).ToString(), songToken = s.songToken, songName = s.songName, songId = s.songId, studyMode = s.studyMode, condition = s.condition,
                        conditionNumber = s.conditionNumber, speed = s.speed, professModeState = s.professModeState, isComplete = Passed(q.User.account, q.I("homeworkId"), s.songToken) ? 1 : 2
                    })
                }),
                ["stuHomework/checkWorkDetail"] = q => Paged(Attempts(q.User, q.I("homeworkId"), q.S("songToken")), q, (r, i) => Attempt(r)),
                ["stuHomework/saveHomework"] = SaveHomework,

                // teacher: school, classes, homework
                ["homework/classInfoList"] = q => Paged(classes.Where(c => c.teacher == q.User.account || c.students.Contains(q.User.account)), q, (c, i) => new
                {
                    classId = c.id, className = c.name, teacherName = NameOf(c.teacher), studentCount = c.students.Count, homeworkCount = homeworks.Count(h => h.classId == c.id), teachCount = c.teachCount
                }),
                ["homework/classStudentInfo"] = q => Ok(new { serviceInfo = (classes.FirstOrDefault(c => c.id == q.I("classId"))?.students ?? new List<string>()).Select(s => StudentRow(Find(s))) }),
                ["school/getStudentInfo"] = q => Paged(accounts.Where(a => a.role == "student" && a.organizationId == q.User.organizationId), q, (a, i) => StudentRow(a)),
                ["school/searchStudentInfo"] = q =>
                {
                    Account a = accounts.FirstOrDefault(x => x.role == "student" && x.account == q.S("account") && x.organizationId == q.User.organizationId);
                    return a == null ? Fail("400", "not found") : Ok(new { serviceInfo = StudentRow(a) });
                },
                ["homework/createClass"] = q =>
                {
                    if (string.IsNullOrEmpty(q.S("className")) || classes.Any(c => c.teacher == q.User.account && c.name == q.S("className"))) return Fail("400", "duplicate");
                    var c = new TeachClass { id = NextId(), teacher = q.User.account, name = q.S("className") };
                    foreach (JsonNode n in ParseArray(q.S("studentInfo")))
                    {
                        Account a = accounts.FirstOrDefault(x => x.account == Str(n?["account"]) || x.token == Str(n?["token"]));
                        if (a != null && !c.students.Contains(a.account)) c.students.Add(a.account);
                    }
                    classes.Add(c);
                    return Ok();
                },
                ["homework/addStudent"] = q =>
                {
                    if (string.IsNullOrEmpty(q.S("account")) || accounts.Any(a => a.account == q.S("account"))) return Fail("400", "exists");
                    accounts.Add(new Account { account = q.S("account"), password = "123456", name = q.S("name") ?? "", token = NewToken(), organizationId = q.User.organizationId });
                    return Ok();
                },
                ["homework/cancelClassRoom"] = q => classes.RemoveAll(c => c.id == q.I("classId") && c.teacher == q.User.account) > 0 ? Ok() : Fail("400", "failure"),
                ["homework/setHomework"] = SetHomework,
                ["homework/homeworkList"] = q => Paged(homeworks.Where(h => h.classId == q.I("classId")).OrderByDescending(h => h.id), q, (h, i) =>
                {
                    List<string> students = ClassOf(h)?.students ?? new List<string>();
                    int done = students.Count(s => Done(h, s));
                    return new { homeworkId = h.id, teacherName = NameOf(h.teacher), completeTime = h.completedTime, completedStudent = done, totalStudent = students.Count, state = done == students.Count ? 1 : h.deadline < Now ? 3 : 2 };
                }),
                ["homework/checkHomework"] = q =>
                {
                    Homework h = homeworks.FirstOrDefault(x => x.id == q.I("homeworkId"));
                    return Paged(h == null ? new List<string>() : ClassOf(h)?.students ?? new List<string>(), q, (s, i) =>
                    {
                        int complete = h.songs.Count(x => Passed(s, h.id, x.songToken));
                        DateTime? last = records.Where(r => r.account == s && r.homeworkId == h.id && r.passed).Select(r => r.end).Max();
                        return new
                        {
                            homeworkId = h.id, studentName = NameOf(s), studentToken = Find(s).token, songTatal = h.songs.Count, songComplete = complete,
                            setTime = Time(h.setTime), completedTime = complete == h.songs.Count && last != null ? Time(last.Value) : "", state = complete == h.songs.Count ? 1 : 2
                        };
                    });
                },
                ["homework/checkWorkDetail"] = q => Paged(Attempts(q.User, q.I("homeworkId"), null), q, (r, i) => Attempt(r)),

                // classroom and AB practice
                ["classRoom/beginClassStudy"] = q =>
                {
                    TeachClass c = classes.FirstOrDefault(x => x.id == q.I("classId") && x.teacher == q.User.account);
                    if (c == null) return Fail("400", "failure");
                    c.teachCount++;
                    sessions.Add(new Session { id = NextId(), classId = c.id, teacher = q.User.account });
                    return Ok();
                },
                ["classRoom/classSaveRecord"] = q => q.I("state") == 0 ? StartPlay(q, q.I("classId")) : EndClassPlay(q, false),
                ["classRoom/classABSave"] = q => EndClassPlay(q, true),
                // index counts from 0 (the client shows lesson "teachCount - index" and row "index + 1")
                ["classRoom/classRoomRecord"] = q => Paged(sessions.Where(s => s.classId == q.I("classId")).OrderByDescending(s => s.id), q, (s, i) => new
                {
                    index = i - 1, recordId = s.id, teacher = NameOf(s.teacher), practiceCount = records.Count(r => r.session == s.id && r.end != null), classTime = Time(s.time)
                }),
                ["classRoom/classRoomRecordDetail"] = q => Paged(records.Where(r => r.session == q.I("recordId")).OrderBy(r => r.id), q, (r, i) => new
                {
                    index = i - 1, recordId = r.id, songName = SongName(r.songId), studyMode = r.studyType, practiceTime = Time(r.start), state = r.end != null ? 1 : 2
                }),
                ["classRoom/classRoomRankInfo"] = q =>
                {
                    Record r = records.FirstOrDefault(x => x.id == q.I("recordId"));
                    if (r == null) return Fail("400", "failure");
                    return Ok(new
                    {
                        serviceInfo = r.ranks.OrderByDescending(n => Int(n?["score"])).Select(n => new
                        {
                            token = Str(n["token"]), headNumber = Str(n["headNumber"]), name = Str(n["name"]), score = Int(n["score"]), perfect = Int(n["perfect"]), good = Int(n["good"]),
                            miss = Int(n["miss"]), combo = Int(n["combo"]), currentCombo = Int(n["currentCombo"]),
                            totalIntegral = accounts.FirstOrDefault(a => a.token == Str(n["token"]))?.totalIntegral ?? Int(n["totalIntegral"]), correct = Corrections(n["correct"])
                        }),
                        studyType = r.studyType.ToString(), songName = SongName(r.songId), songId = r.songId, songSpeed = r.speed.ToString()
                    });
                },
                ["abDan/saveAB"] = q =>
                {
                    Record r = records.FirstOrDefault(x => x.id == q.I("studyRecordId") && x.account == q.User.account);
                    if (r == null) return Fail("400", "failure");
                    r.abScore += q.I("totleScore");
                    r.abCount += q.I("totleCount");
                    AddIntegral(q.User, q.I("totleScore"));
                    return Ok(new { integral = q.User.integral, totalIntegral = q.User.totalIntegral });
                },

                // PK
                ["pk/userPKInfo"] = q => Ok(new { serviceInfo = new { successCountNormal = PksOf(q.User).Count(p => p.result == 1), totalCountNormal = PksOf(q.User).Count() } }),
                ["pk/pkRecord"] = q => Paged(PksOf(q.User).OrderByDescending(p => p.id), q, (p, i) => new { pkRecordId = p.id, result = p.result, type = p.type, songName = SongName(p.songId), mode = p.mode, time = Time(p.time) }),
                ["pk/savePKRecord"] = q => q.I("state") == 1 ? StartPk(q) : EndPk(q),
                ["pk/pkRankInfo"] = PkRank,
                ["pk/cancelPK"] = q => pks.RemoveAll(p => p.id == q.I("studyRecordId") && p.account == q.User.account && !p.ended) > 0 ? Ok() : Fail("400", "failure"),

                // sign-in
                ["sign/signAwardInfo"] = q => Ok(new { userSign = q.User.signDays.Count, serviceInfo = seed.signRewards.Select(r => new { content = r.content }) }),
                ["sign/userSign"] = q =>
                {
                    Account u = q.User;
                    if (SignedToday(u)) return Fail("400", "已签到");
                    // day n takes reward n, and every day from the 7th on the 7th, as the client's calendar shows it
                    Reward reward = seed.signRewards.Count == 0 ? null : seed.signRewards[Math.Min(u.signDays.Count, seed.signRewards.Count - 1)];
                    u.signDays.Add(Now);
                    AddIntegral(u, reward?.integral ?? 0);
                    return Ok(new { ldCoin = u.ldCoin, integral = u.integral, totalIntegral = u.totalIntegral });
                },

                // shop, payment, coupons, invitation (orders are never paid; the coupons are seed.json's)
                ["appOrder/topUpInfo"] = q => q.I("type") == 3 ? Goods(q) : Ok(new { serviceInfo = seed.products.Where(p => p.type == q.I("type")).Select(ProductRow) }),
                ["appOrder/ldGoodsInfo"] = Goods,
                ["appOrder/orderformInfo"] = q => Paged(orders.Where(o => o.account == q.User.account).OrderByDescending(o => o.time), q, (o, i) => new
                {
                    orderformId = o.id, name = o.name, state = 2, money = o.money, orderTime = Time(o.time), payType = o.payType
                }),
                ["appOrder/discountInfo"] = q => Paged(seed.discounts.Where(d => d.account == q.User.account), q, (d, i) => DiscountRow(d)),
                // state is the count of usable coupons (on the product when one is given)
                ["appOrder/discountCount"] = q => Ok(new { state = Usable(q).Count() }),
                ["appOrder/useDiscount"] = q => Ok(new { serviceInfo = Usable(q).Select(DiscountRow) }),
                // state 1 = usable on the product, with the price it gives in number
                ["appOrder/discountState"] = q =>
                {
                    Product p = seed.products.FirstOrDefault(x => x.productId == q.I("productId"));
                    Discount d = Usable(q).FirstOrDefault(x => x.discountId == q.I("discountId"));
                    return p == null ? Fail("400", "failure") : Ok(new { state = d == null ? 2 : 1, number = Price(p, d).ToString(CultureInfo.InvariantCulture) });
                },
                ["appOrder/wxRechargeOrder"] = q =>
                {
                    Order o = NewOrder(q, 2);
                    if (o == null) return Fail("400", "failure");
                    return Ok(new
                    {
                        serviceInfo = new
                        {
                            appid = "", noncestr = NewToken(), package = "Sign=WXPay", sign = "", partnerid = "", prepayid = o.id,
                            timestamp = new DateTimeOffset(o.time).ToUnixTimeSeconds().ToString()
                        }
                    });
                },
                ["appOrder/rechargeOrder"] = q =>
                {
                    Order o = NewOrder(q, 1);
                    if (o == null) return Fail("400", "failure");
                    return Ok(new { serviceInfo = "out_trade_no=" + o.id + "&total_amount=" + o.money.ToString(CultureInfo.InvariantCulture) + "&subject=" + Uri.EscapeDataString(o.name) });
                },
                // totalMoney is what can be withdrawn (the client offers it all): the rewards less the withdrawals
                ["appOrder/invitationAwardInfo"] = q =>
                {
                    var invited = accounts.Where(a => a.inviter == q.User.account).ToList();
                    return Ok(new
                    {
                        serviceInfo = new
                        {
                            totalLdCoin = 0, todayLdCoin = 0, totalUser = invited.Count, todayUser = invited.Count(a => a.joinTime.Date == Now.Date),
                            totalMoney = Balance(q.User), todayMoney = awards.Where(w => w.inviter == q.User.account && w.time.Date == Now.Date).Sum(w => w.money)
                        }
                    });
                },
                // type 1: the invitees' registrations (type 1) and the rewards their payments earned (type 2), newest first
                ["appOrder/invitationAwardDetail"] = q => Paged(accounts.Where(a => q.I("type") == 1 && a.inviter == q.User.account).Select(a => (a, type: 1, money: 0.0, time: a.joinTime))
                    .Concat(awards.Where(w => q.I("type") == 1 && w.inviter == q.User.account).Select(w => (a: Find(w.invitee), type: 2, w.money, w.time))).OrderByDescending(x => x.time), q, (x, i) => new
                {
                    name = x.a.name, account = x.a.account, type = x.type, ldCoin = 0, money = x.money, createTime = Time(x.time)
                }),
                // a request stays under review (state 1)
                ["appOrder/withdraw"] = q =>
                {
                    if (!CheckSms(q.User.account, q.S("code"))) return Fail("400", "验证码错误");
                    double.TryParse(q.S("money"), NumberStyles.Float, CultureInfo.InvariantCulture, out double money);
                    if (money <= 0 || money > Balance(q.User)) return Fail("400", money <= 0 ? "金额错误" : "可提现金额不足");
                    withdrawals.Add(new Withdrawal { account = q.User.account, name = q.S("name"), payee = q.S("account"), money = money });
                    return Ok();
                },
                ["appOrder/withdrawRecord"] = q => Paged(withdrawals.Where(w => w.account == q.User.account).OrderByDescending(w => w.time), q, (w, i) => new
                {
                    name = w.name, account = w.payee, money = w.money, time = Time(w.time), state = 1
                }),

                // shared song library
                ["shareSong/songPublic"] = q => Paged(seed.songs.Where(s => s.shared), q, (s, i) => ShareRow(s, q.User)),
                ["shareSong/songClassify"] = q => Ok(new { serviceInfo = seed.shareClassify.Select(c => new { classifyId = c.classifyId, classifyName = c.classifyName }) }),
                ["shareSong/songSelf"] = q => Paged(seed.songs.Where(s => s.author == q.User.account && s.classifyId == q.I("classifyId")), q, (s, i) => ShareRow(s, q.User)),
                ["shareSong/songSearch"] = q => Paged(seed.songs.Where(s => s.shared && (s.songKey.Contains(q.S("songName") ?? "", StringComparison.OrdinalIgnoreCase)
                    || s.songName.Contains(q.S("songName") ?? "", StringComparison.OrdinalIgnoreCase))), q, (s, i) => ShareRow(s, q.User)),
                ["shareSong/songShare"] = q =>
                {
                    Song s = seed.songs.FirstOrDefault(x => x.songId == q.I("songId") && x.author == q.User.account);
                    if (s == null) return Fail("400", "failure");
                    s.shared = true;
                    return Ok(new { songId = s.songId, levelId = q.I("levelId") });
                },
            };
        }

        #region login
        JsonObject Login(Req q)
        {
            Account a = accounts.FirstOrDefault(x => x.account == q.S("userAccount"));
            if (a == null || a.password != q.S("passWord")) return Fail("400", "2");
            a.tempNumber = random.Next(100000, 1000000).ToString();
            return Ok(new { serviceInfo = UserInfo(a), contentTime = seed.notice.contentTime, classType = seed.organization.classType });
        }

        JsonObject Register(Req q)
        {
            string phone = q.S("phone");
            if (accounts.Any(a => a.account == phone)) return Fail("402", "phone exists");
            if (!CheckSms(phone, q.S("number"))) return Fail("400", "验证码错误");
            accounts.Add(new Account { account = phone, password = q.S("password"), name = q.S("name") ?? "", token = NewToken() });
            return Ok();
        }

        JsonObject SendCode(Req q)
        {
            string phone = q.S("phone") ?? "";
            if (phone.Length != 11 || phone[0] != '1' || !phone.All(char.IsDigit)) return Fail("400", "手机号格式错误");
            bool exists = accounts.Any(a => a.account == phone);
            if (q.I("type") == 1 && exists) return Fail("400", "该手机号已注册");
            if (q.I("type") != 1 && !exists) return Fail("400", "该账号不存在");
            NewSmsCode(phone);
            return Ok();
        }
        #endregion

        #region plays
        /// <summary>A start of play (saveRecord, classSaveRecord): state 1 with the account's coins, or 2 for a VIP; the record id in serviceInfo.</summary>
        JsonObject StartPlay(Req q, int classId)
        {
            var r = new Record
            {
                id = NextId(), account = q.User.account, songId = q.I("songId"), studyType = q.I("studyType"), speed = q.I("songSpeed"),
                upLevelId = q.I("upLevelId"), share = q.I("share"), classId = classId
            };
            if (classId != 0)
            {
                Session s = sessions.LastOrDefault(x => x.classId == classId);
                if (s == null) sessions.Add(s = new Session { id = NextId(), classId = classId, teacher = q.User.account });
                r.session = s.id;
            }
            records.Add(r);
            return Ok(new { ldCoin = q.User.ldCoin, state = PlayState(q.User), serviceInfo = r.id });
        }

        JsonObject EndPlay(Req q, int recordId, int totalScore)
        {
            Record r = records.FirstOrDefault(x => x.id == recordId && x.account == q.User.account);
            if (r == null) return Fail("400", "failure");
            r.end = Now;
            r.score = q.I("songScore");
            r.perfect = q.I("perfectCount");
            r.good = q.I("goodCount");
            r.miss = q.I("missCount");
            r.combo = q.I("comboCount");
            r.totalScore = totalScore;
            r.correct = ParseArray(q.S("correct"));
            AddIntegral(q.User, r.score);
            return Ok(new { integral = q.User.integral, totalIntegral = q.User.totalIntegral, ldCoin = q.User.ldCoin });
        }

        /// <summary>The end of a class song (classInfo = the students' ClassRankInfo list) or of a class AB practice; each student's score goes to their points.</summary>
        JsonObject EndClassPlay(Req q, bool ab)
        {
            Record r = records.FirstOrDefault(x => x.id == q.I("recordId") && x.account == q.User.account);
            if (r == null) return Fail("400", "failure");
            JsonArray ranks = ParseArray(q.S("classInfo"));
            foreach (JsonNode n in ranks)
            {
                Account s = accounts.FirstOrDefault(a => a.token == Str(n?["token"]));
                if (s != null) AddIntegral(s, Int(n["score"]));
            }
            if (ab) r.abCount++;
            else { r.ranks = ranks; r.end = Now; }
            if (ab) return Ok(new { integral = q.User.integral, totalIntegral = q.User.totalIntegral });
            return Ok(new { integral = q.User.integral, totalIntegral = q.User.totalIntegral, ldCoin = q.User.ldCoin });
        }

        JsonObject SongRank(Req q)
        {
            int songId = q.I("songId");
            var best = accounts.Select(a => new { a, r = Best(a, songId) }).Where(x => x.r != null).OrderByDescending(x => x.r.score).ToList();
            int self = best.FindIndex(x => x.a == q.User);
            return Ok(new
            {
                serviceInfo = best.Take(10).Select((x, i) => new { userName = x.a.name, score = x.r.score, rank = i + 1, isSelf = x.a == q.User ? "1" : "0", level = Level(x.a.totalIntegral) }),
                selfRank = new { token = q.User.token, name = q.User.name, score = self < 0 ? 0 : best[self].r.score, rank = self + 1 }
            });
        }

        JsonObject ReportCard(Req q)
        {
            Account u = q.User;
            var mine = Ended(u).ToList();
            Func<Account, int> promotions = a => Ended(a).Count(r => r.studyType == 2);
            Func<Account, int> wins = a => PksOf(a).Count(p => p.result == 1);
            Func<Func<Account, int>, int> rank = key => 1 + accounts.Count(a => key(a) > key(u));
            Func<int, string> percent = r => accounts.Count <= 1 ? "100" : ((accounts.Count - r) * 100 / (accounts.Count - 1)).ToString();
            int country = rank(a => a.totalIntegral), advance = rank(promotions), pk = rank(wins);
            return Ok(new
            {
                serviceInfo = new
                {
                    joinTime = u.joinTime.ToString("yyyy-MM-dd"), firstSong = mine.OrderBy(r => r.start).Select(r => SongName(r.songId, r.studyType)).FirstOrDefault() ?? "",
                    dayNum = mine.Select(r => r.start.Date).Distinct().Count().ToString(), countryRank = country.ToString(), countryPercent = percent(country),
                    advanceRank = advance.ToString(), advancePercent = percent(advance), pkRank = pk.ToString(), pkPercent = percent(pk),
                    advanceCount = promotions(u).ToString(), practiceCount = mine.Count.ToString(),
                    studyTime = ((int)mine.Sum(r => (r.end.Value - r.start).TotalMinutes)).ToString(), studySongCount = mine.Select(r => r.songId).Distinct().Count().ToString(),
                    fullMarkSong = mine.Where(r => r.totalScore > 0 && r.score >= r.totalScore).Select(r => r.songId).Distinct().Count().ToString(),
                    pkCount = PksOf(u).Count().ToString(), invateCount = accounts.Count(a => a.inviter == u.account).ToString(), integral = u.totalIntegral.ToString(),
                    shareUrl = "http://address.example/invitation/pull_new.html?" + u.account
                }
            });
        }
        #endregion

        #region favourites
        JsonObject Collect(Req q)
        {
            int type = q.I("type");
            Song s = SongOf(q.I("songId"));
            Favourite f = favourites.FirstOrDefault(x => x.account == q.User.account && x.songId == q.I("songId"));
            int state = 1;
            if (s != null && type == 0 && f == null) { favourites.Add(new Favourite { account = q.User.account, songId = s.songId, folderId = FoldersOf(q.User)[0].id }); state = 0; }
            if (s != null && type == 1 && f != null) { favourites.Remove(f); state = 0; }
            return Ok(new { serviceInfo = new { type, state, courseId = s?.levels.FirstOrDefault() ?? 0, songId = q.I("songId"), songKey = s?.songKey ?? "", songName = s?.songName ?? "" } });
        }

        JsonObject EditFolder(Req q)
        {
            List<Folder> mine = FoldersOf(q.User);
            Folder f = mine.FirstOrDefault(x => x.id == q.I("collectClassId"));
            if (q.I("type") == 2)
            {
                if (f == null) return Fail("400", "failure");
                folders.Remove(f);
                favourites.RemoveAll(x => x.account == q.User.account && x.folderId == f.id);
            }
            else if (q.S("collectClassId") != null)
            {
                if (f == null) return Fail("400", "failure");
                f.name = q.S("collectClassName");
            }
            else
            {
                if (mine.Count >= 20 || string.IsNullOrEmpty(q.S("collectClassName"))) return Fail("400", "failure");
                folders.Add(f = new Folder { id = NextId(), account = q.User.account, name = q.S("collectClassName") });
            }
            return Ok(new { serviceInfo = new { collectClassName = f.name, collectClassId = f.id } });
        }
        #endregion

        #region level mode
        IEnumerable<LevelRecord> LevelsOf(Account a) => levelRecords.Where(l => l.account == a.account);
        int LevelsPassed(Account a) => LevelsOf(a).Where(l => l.pass == true).Select(l => l.gameNum).Distinct().Count();
        /// <summary>The sum of the account's best score on each level it played.</summary>
        int LevelScore(Account a) => LevelsOf(a).Where(l => l.pass != null).GroupBy(l => l.gameNum).Sum(g => g.Max(l => l.score));
        List<(Account a, int score)> LevelBoard() => accounts.Select(a => (a, score: LevelScore(a))).Where(x => x.score > 0).OrderByDescending(x => x.score).ToList();

        JsonObject SaveLevel(Req q)
        {
            Account u = q.User;
            if (q.I("state") == 0)
            {
                // state 2 = not enough coins
                if (PlayState(u) != 2 && u.ldCoin <= 0) return Ok(new { state = 2, integral = u.integral, ldCoin = u.ldCoin });
                var l = new LevelRecord { id = NextId(), account = u.account, gameNum = q.I("gameNum") };
                levelRecords.Add(l);
                return Ok(new { state = 1, serviceInfo = l.id, integral = u.integral, ldCoin = u.ldCoin });
            }
            LevelRecord r = levelRecords.FirstOrDefault(x => x.id == q.I("studyRecordId") && x.account == u.account);
            if (r == null) return Ok(new { code = "400", message = "failure", integral = u.integral, totalIntegral = u.totalIntegral, ldCoin = u.ldCoin });
            r.gameName = q.S("gameName");
            r.score = q.I("score"); r.totalScore = q.I("totalScore"); r.miss = q.I("miss"); r.perfect = q.I("perfect"); r.good = q.I("good"); r.maxCombo = q.I("maxCombo");
            int passRate = seed.levelModes.FirstOrDefault(m => m.num == r.gameNum)?.passRate ?? 60;
            r.pass = q.I("state") == 1 && r.totalScore > 0 && r.score * 100 >= r.totalScore * passRate;
            r.time = Now;
            AddIntegral(u, r.score);
            // state 2: the level was left before its end (the client reopens its pause window on this answer)
            if (q.I("state") == 2) return Ok(new { code = "400", message = "failure", integral = u.integral, totalIntegral = u.totalIntegral, ldCoin = u.ldCoin });
            int myRank = 1 + levelRecords.Count(x => x.gameNum == r.gameNum && x.score > r.score);
            return Ok(new { serviceInfo = new { isPass = r.pass.Value, award = r.pass.Value ? "+" + r.score + "积分" : "", myRank, integral = u.integral, totalIntegral = u.totalIntegral, ldCoin = u.ldCoin } });
        }
        #endregion

        #region homework
        TeachClass ClassOf(Homework h) => classes.FirstOrDefault(c => c.id == h.classId);
        string NameOf(string account) => accounts.FirstOrDefault(a => a.account == account)?.name ?? "";
        bool Passed(string account, int homeworkId, string songToken) => records.Any(r => r.account == account && r.homeworkId == homeworkId && r.songToken == songToken && r.passed);
        bool Done(Homework h, string account) => h.songs.All(s => Passed(account, h.id, s.songToken));

        IEnumerable<Record> Attempts(Account a, int homeworkId, string songToken) =>
            records.Where(r => r.account == a.account && r.homeworkId == homeworkId && r.end != null && (songToken == null || r.songToken == songToken)).OrderByDescending(r => r.end);

        object Attempt(Record r) => new
        {
            songName = SongName(r.songId), studentName = NameOf(r.account), praticeTime = Time(r.end.Value), isComplete = r.passed ? 1 : 2, speed = r.speed,
            score = r.score, totalScore = r.totalScore, miss = r.miss, combo = r.combo, recordId = r.id, songId = r.songId
        };

        JsonObject SetHomework(Req q)
        {
            TeachClass c = classes.FirstOrDefault(x => x.id == q.I("classId") && x.teacher == q.User.account);
            JsonArray songs = ParseArray(q.S("homeworkSongInfo"));
            if (c == null || songs.Count == 0) return Fail("400", "failure");
            var h = new Homework { id = NextId(), classId = c.id, teacher = q.User.account, sendword = q.S("sendword") ?? "", completedTime = q.S("completedTime") ?? "" };
            // "yyyy.MM.dd <hour text>": the deadline is that day at the first number of the hour text, or its end
            string[] parts = h.completedTime.Split(' ', 2);
            if (DateTime.TryParseExact(parts[0], "yyyy.MM.dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day))
            {
                string hour = parts.Length > 1 ? new string(parts[1].SkipWhile(ch => !char.IsDigit(ch)).TakeWhile(char.IsDigit).ToArray()) : "";
                h.deadline = int.TryParse(hour, out int hh) && hh < 24 ? day.AddHours(hh) : day.AddDays(1);
            }
            foreach (JsonNode n in songs)
                h.songs.Add(new HwSong
                {
                    songToken = NextId().ToString(), songName = Str(n?["songName"]), songId = Int(n?["songId"]), studyMode = Int(n?["studyMode"]), condition = Int(n?["conditions"]),
                    conditionNumber = Int(n?["conditionNumber"]), speed = Int(n?["speed"]), professModeState = Int(n?["professModeState"])
                });
            homeworks.Add(h);
            return Ok();
        }

        JsonObject SaveHomework(Req q)
        {
            Account u = q.User;
            Homework h = homeworks.FirstOrDefault(x => x.id == q.I("homeworkId") && ClassOf(x)?.students.Contains(u.account) == true);
            HwSong song = h?.songs.FirstOrDefault(s => s.songToken == q.S("songToken"));
            if (song == null) return Fail("400", "2");
            if (q.I("type") == 1)
            {
                if (u.ldCoin <= 0 && !Vip(u)) return Fail("400", "1");
                var r = new Record { id = NextId(), account = u.account, songId = song.songId, studyType = song.studyMode, speed = song.speed, homeworkId = h.id, songToken = song.songToken };
                records.Add(r);
                return Ok(new { recordId = r.id });
            }
            Record rec = records.FirstOrDefault(x => x.id == q.I("recordId") && x.account == u.account && x.homeworkId == h.id);
            if (rec == null) return Fail("400", "2");
            rec.end = Now;
            rec.speed = q.I("speed", rec.speed);
            rec.score = q.I("songScore"); rec.miss = q.I("miss"); rec.combo = q.I("combo"); rec.totalScore = q.I("totalScore");
            rec.correct = ParseArray(q.S("correct"));
            rec.passed = song.condition == 1 ? rec.combo >= song.conditionNumber
                : song.condition == 2 ? rec.miss <= song.conditionNumber
                : rec.totalScore > 0 && rec.score * 100 >= song.conditionNumber * rec.totalScore;
            AddIntegral(u, rec.score);
            return Ok(new { serviceInfo = new { state = rec.passed ? 1 : 2, isComplete = Done(h, u.account) ? 1 : 2 }, integral = u.integral, totalIntegral = u.totalIntegral, ldCoin = u.ldCoin });
        }
        #endregion

        #region PK
        IEnumerable<Pk> PksOf(Account a) => pks.Where(p => p.account == a.account && p.ended);

        /// <summary>The opponent is the other account with the best saved score on the song; its best record is its play.</summary>
        JsonObject StartPk(Req q)
        {
            Account u = q.User;
            // resultInfo.state 2 = not enough coins
            if (u.ldCoin <= 0 && !Vip(u)) return Ok(new { resultInfo = new { state = 2, ldCoin = u.ldCoin } });
            int songId = q.I("songId");
            Account opponent = accounts.Where(a => a != u).OrderByDescending(a => Best(a, songId)?.score ?? -1).ThenBy(a => a.account).FirstOrDefault();
            var p = new Pk { id = NextId(), account = u.account, opponent = opponent?.account, opponentBest = opponent == null ? null : Best(opponent, songId), songId = songId, type = q.I("type"), mode = q.I("mode"), upLevelId = q.I("upLevelId") };
            pks.Add(p);
            var result = new { state = 1, ldCoin = u.ldCoin, studyRecordId = p.id, pkState = opponent == null ? 2 : 1 };
            return opponent == null ? Ok(new { resultInfo = result }) : Ok(new { resultInfo = result, serviceInfo = UserInfo(opponent) });
        }

        JsonObject EndPk(Req q)
        {
            Account u = q.User;
            Pk p = pks.FirstOrDefault(x => x.id == q.I("studyRecordId") && x.account == u.account);
            if (p == null) return Fail("400", "failure");
            p.ended = true;
            p.score = q.I("songScore"); p.perfect = q.I("perfect"); p.good = q.I("good"); p.miss = q.I("miss"); p.combo = q.I("combo");
            p.result = p.score > (p.opponentBest?.score ?? 0) ? 1 : 2;
            AddIntegral(u, p.score);
            return Ok(new { serviceInfo = new { integral = u.integral, totalIntegral = u.totalIntegral, ldCoin = u.ldCoin, result = p.result } });
        }

        JsonObject PkRank(Req q)
        {
            Pk p = pks.FirstOrDefault(x => x.id == q.I("studyRecordId"));
            if (p == null) return Fail("400", "failure");
            Account me = Find(p.account), other = p.opponent == null ? null : Find(p.opponent);
            Record o = p.opponentBest ?? new Record();
            var rows = new[]
            {
                new { a = me, score = p.score, perfect = p.perfect, good = p.good, miss = p.miss, combo = p.combo },
                new { a = other, score = o.score, perfect = o.perfect, good = o.good, miss = o.miss, combo = o.combo },
            }.Where(x => x.a != null).OrderByDescending(x => x.score).ToList();
            return Ok(new
            {
                serviceInfo = rows.Select(x => new
                {
                    rank = rows.Count(y => y.score >= x.score), token = x.a.token, level = Level(x.a.totalIntegral), headNumber = x.a.headNumber, name = x.a.name,
                    score = x.score, perfect = x.perfect, good = x.good, miss = x.miss, combo = x.combo
                })
            });
        }
        #endregion

        #region shop
        static object ProductRow(Product p) => ProductRow(p, "");

        static object ProductRow(Product p, string picBase) => new { productName = p.productName, productId = p.productId, productCount = p.productCount, money = p.money, message = p.message, productPic = picBase + p.productPic };

        /// <summary>Goods pictures are on this server (picture/...).</summary>
        JsonObject Goods(Req q) => Paged(seed.products.Where(p => p.type == 3), q, (p, i) => ProductRow(p, "http://127.0.0.1:" + Port + "/"));

        /// <summary>The user's coupons not expired, on the product when the request names one.</summary>
        IEnumerable<Discount> Usable(Req q) => seed.discounts.Where(d => d.account == q.User.account && d.days >= 0 && (q.S("productId") == null || d.productIds.Contains(q.I("productId"))));

        static object DiscountRow(Discount d) => new
        {
            useRange = d.useRange, timeout = Now.Date.AddDays(d.days).ToString("yyyy-MM-dd"), residuetime = d.days < 0 ? "已过期" : "剩余" + d.days + "天",
            number = d.number, discountId = d.discountId, type = d.type
        };

        static double Price(Product p, Discount d)
        {
            if (d == null) return p.money;
            double n = double.Parse(d.number, CultureInfo.InvariantCulture);
            return Math.Round(d.type == 1 ? Math.Max(0.01, p.money - n) : p.money * n / 10, 2);
        }

        double Balance(Account u) => awards.Where(w => w.inviter == u.account).Sum(w => w.money) - withdrawals.Where(w => w.account == u.account).Sum(w => w.money);

        /// <summary>An order of the product, at the coupon's price when one is given (null when the product or that coupon is not to be had).</summary>
        Order NewOrder(Req q, int payType)
        {
            Product p = seed.products.FirstOrDefault(x => x.productId == q.I("productId"));
            Discount d = Usable(q).FirstOrDefault(x => x.discountId == q.I("discountId"));
            if (p == null || (q.S("discountId") != null && d == null)) return null;
            var o = new Order { id = "LD" + NextId(), account = q.User.account, name = p.productName, money = Price(p, d), payType = payType };
            orders.Add(o);
            return o;
        }
        #endregion
    }
}
