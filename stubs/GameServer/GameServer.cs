// Stand-in for the game's server: HTTP on 127.0.0.1, seed data from seed.json, in-memory state of all that clients post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace MidaFenServer
{
    public partial class GameServer
    {
        #region seed and state types
        public class Org { public string id = "", name = "", city = "", classType = "0"; }
        public class Account
        {
            /// <summary>
            /// The account string is also the phone number (UserInfo reports it as phone). An empty
            /// organizationId is filled with the seed organization's id by the constructor.
            /// </summary>
            public string account, password, name = "", role = "student", sex = "", headNumber = "1", city = "", birthday = "", organizationId = "";
            /// <summary>
            /// The constructor overwrites token for every seeded account, so any token written in
            /// seed.json is never used. GrantReward credits the account named in inviter.
            /// </summary>
            public string token, tempNumber, inviter;
            /// <summary>
            /// AddIntegral raises integral and totalIntegral by the same amount, and Level is
            /// computed from totalIntegral.
            /// </summary>
            public int ldCoin, integral, totalIntegral;
            public DateTime joinTime = DateTime.Now;
            /// <summary>
            /// vipEnd null means never a VIP (VipState 0), a past time means expired (3), and a
            /// future time means VIP (1).
            /// </summary>
            public DateTime? vipEnd;
            public List<DateTime> signDays = new List<DateTime>();
        }
        public class Style { public int musicId; public string musicName; }
        /// <summary>
        /// author is an account string, and ShareRow shows its name or "" if no such account
        /// exists. shared gives share state 1, otherwise 2.
        /// </summary>
        public class Song { public int songId, songLevel = 1, songDifficulty = 1, tasteState = 1, drumState = 1, classifyId; public string songName, author, songKey = ""; public List<int> levels = new List<int>(); public bool shared; }
        public class Item { public int itemId; public string itemName; }
        public class Group { public int courseId; public string courseName; public List<Item> items = new List<Item>(); }
        public class Course { public int courseId; public string courseName; public bool vipOnly; public List<Group> groups = new List<Group>(); }
        public class Video { public int videoId, courseId; public string videoName, videoUrl, videoPic, pictureName; }
        /// <summary>
        /// For products of type 3, Answer serves productPic as a picture path.
        /// </summary>
        public class Product { public int productId, type, productCount; public string productName, message = "0", productPic = ""; public double money; }
        /// <summary>A coupon of an account: type 1 takes number yuan off, type 2 is number 折 (tenths of the price); for the products listed, for days more from today (below 0: expired).</summary>
        public class Discount { public int discountId, type = 1, days; public string account, number, useRange; public List<int> productIds = new List<int>(); }
        public class Reward { public string content; public int integral; }
        public class Message { public string information, type = "0"; }
        public class Notice { public string apkVersion, contentTime = ""; public List<Message> messages = new List<Message>(); public List<string> versionNotes = new List<string>(), contentNotes = new List<string>(), forcedNotes = new List<string>(); }
        public class Classify { public int classifyId; public string classifyName; }
        /// <summary>A level of the level mode: its song, game mode (1-3), bar lines (prompt "1") and the score rate that passes it.</summary>
        public class LevelMode { public int num, songId, state = 1, passRate = 60; public string prompt = "0"; }
        /// <summary>
        /// Mirrors the shape of seed.json. It binds through public fields (IncludeFields), so a
        /// member missing from the file keeps the initializer shown here.
        /// </summary>
        public class Seed
        {
            public Org organization = new Org(); public List<Account> accounts = new List<Account>(); public List<Style> styles = new List<Style>();
            public List<Song> songs = new List<Song>(); public List<Course> courses = new List<Course>(), videoCourses = new List<Course>();
            public List<Video> videos = new List<Video>(); public List<Product> products = new List<Product>(); public List<Reward> signRewards = new List<Reward>();
            public Notice notice = new Notice(); public List<Classify> shareClassify = new List<Classify>(); public List<LevelMode> levelModes = new List<LevelMode>();
            public List<Discount> discounts = new List<Discount>();
        }

        /// <summary>A play: normal, video, basic skill, class song (classId) or homework attempt (homeworkId); ended when end is set.</summary>
        class Record
        {
            public int id, songId, studyType, speed, upLevelId, share, classId, session, homeworkId;
            public string account, songToken;
            public DateTime start = DateTime.Now;
            /// <summary>
            /// end stays null while a play is running, and Ended and Best see only records with end
            /// set.
            /// </summary>
            public DateTime? end;
            public int score, perfect, good, miss, combo, totalScore, abScore, abCount;
            public bool passed;
            public JsonArray correct = new JsonArray(), ranks = new JsonArray();
        }
        class Favourite { public string account; public int songId, folderId; }
        class Folder { public int id; public string account, name; }
        class TeachClass { public int id, teachCount; public string teacher, name; public List<string> students = new List<string>(); }
        class Session { public int id, classId; public string teacher; public DateTime time = DateTime.Now; }
        class HwSong { public string songToken, songName; public int songId, studyMode, condition, conditionNumber, speed, professModeState; }
        class Homework { public int id, classId; public string teacher, sendword, completedTime; public DateTime setTime = DateTime.Now; public DateTime? deadline; public List<HwSong> songs = new List<HwSong>(); }
        class Pk { public int id, songId, type, mode, upLevelId, score, perfect, good, miss, combo, result; public string account, opponent; public Record opponentBest; public DateTime time = DateTime.Now; public bool ended; }
        class Order { public string id, account, name; public double money; public int payType; public DateTime time = DateTime.Now; }
        /// <summary>Reward money an invitee's payment earned its inviter.</summary>
        class Award { public string inviter, invitee; public double money; public DateTime time = DateTime.Now; }
        class Withdrawal { public string account, name, payee; public double money; public DateTime time = DateTime.Now; }
        class LevelRecord { public int id, gameNum, score, totalScore, miss, perfect, good, maxCombo; public string account, gameName; public bool? pass; public DateTime time = DateTime.Now; }
        #endregion

        readonly Seed seed;
        /// <summary>
        /// This is the same list object as seed.accounts, not a copy, so accounts added here are
        /// also in seed.
        /// </summary>
        readonly List<Account> accounts;
        readonly List<Record> records = new List<Record>();
        readonly List<Favourite> favourites = new List<Favourite>();
        readonly List<Folder> folders = new List<Folder>();
        readonly List<TeachClass> classes = new List<TeachClass>();
        readonly List<Session> sessions = new List<Session>();
        readonly List<Homework> homeworks = new List<Homework>();
        readonly List<Pk> pks = new List<Pk>();
        readonly List<Order> orders = new List<Order>();
        readonly List<Award> awards = new List<Award>();
        readonly List<Withdrawal> withdrawals = new List<Withdrawal>();
        readonly List<LevelRecord> levelRecords = new List<LevelRecord>();
        /// <summary>
        /// Holds one pending code per phone: a new code replaces the old one, and CheckSms removes
        /// it once it matches.
        /// </summary>
        readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        readonly Random random = new Random();
        /// <summary>
        /// Every handler call in Answer and every in-process API call runs under this lock, so
        /// state is never touched by two threads at once.
        /// </summary>
        readonly object gate = new object();
        /// <summary>
        /// NextId pre-increments, so the first id handed out is 1001. All record kinds share this
        /// one counter.
        /// </summary>
        int lastId = 1000;
        /// <summary>
        /// Stop sets this to null, while Serve keeps its own reference to the listener it started
        /// with.
        /// </summary>
        HttpListener listener;
        Thread loop;

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Where the server prints its log and the SMS codes (the stand-in for the SMS service).</summary>
        public TextWriter Log = Console.Out;
        /// <summary>The last SMS code that login/code sent, for a test to read.</summary>
        public string LastSmsCode { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Reads seed.json from AppContext.BaseDirectory, so construction throws if the file is
        /// missing or malformed.
        /// </summary>
        public GameServer()
        {
            seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), JsonOptions);
            accounts = seed.accounts;
            foreach (Account a in accounts)
            {
                a.token = NewToken();
                if (a.organizationId == "") a.organizationId = seed.organization.id;
            }
            InitRoutes();
        }

        #region in-process API (tests only: nothing over HTTP grants coins or VIP)
        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port. Returns the port.</summary>
        public int Start(int port = 0)
        {
            // Binds a TcpListener to port 0 so the OS picks a free loopback port, reads it, and
            // releases it for the HttpListener to take.
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // As a background thread it does not keep the process alive after the tests finish.
            loop = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            loop.Start();
            Log.WriteLine("GameServer: listening on http://127.0.0.1:" + port + "/");
            return port;
        }

        /// <summary>
        /// Closing the listener makes GetContext throw in Serve, which then ends the thread. A
        /// second call returns early because listener is null.
        /// </summary>
        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        public void GrantCoins(string account, int n) { lock (gate) Find(account).ldCoin += n; }

        /// <summary>
        /// Sets the end to now plus days and replaces any later end already set. For example, 30
        /// days on an account with 90 left leaves 30.
        /// </summary>
        public void GrantVip(string account, int days = 30) { lock (gate) Find(account).vipEnd = DateTime.Now.AddDays(days); }

        /// <summary>An invitee's payment that earns its inviter (seed.json's inviter) reward money: billing, so only a test grants it.</summary>
        public void GrantReward(string invitee, double money)
        {
            // Find throws for an unknown invitee, and an invitee without an inviter throws before
            // anything is added.
            lock (gate) awards.Add(new Award { inviter = Find(invitee).inviter ?? throw new ArgumentException(invitee + " was invited by no one"), invitee = invitee, money = money });
        }

        /// <summary>A notice that blocks the start (apkVersionInfo state "2"), as seed.json's notice.forcedNotes holds it.</summary>
        public void ForceNotice(params string[] lines) { lock (gate) seed.notice.forcedNotes.AddRange(lines); }

        /// <summary>
        /// Returns null when no code is pending for that phone, including after CheckSms has used
        /// it.
        /// </summary>
        public string SmsCode(string phone) { lock (gate) return smsCodes.TryGetValue(phone, out string c) ? c : null; }

        /// <summary>
        /// Throws rather than returning null, so the Grant methods fail loudly on a wrong account.
        /// </summary>
        Account Find(string account) => accounts.FirstOrDefault(a => a.account == account) ?? throw new ArgumentException("no account " + account);
        #endregion

        #region HTTP
        void Serve()
        {
            // A local copy, so that Stop setting the field to null does not break the loop
            // condition.
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once the listener is closed, and that ends the thread.
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                // A failure while answering is only logged, and the loop goes on to the next
                // request.
                try { Answer(ctx); }
                catch (Exception e) { Log.WriteLine("GameServer: " + e.Message); }
            }
        }

        /// <summary>The picture served for every video cover and goods picture that the seed names (picture/...): a small grey PNG.</summary>
        static readonly byte[] CoverPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAJCAIAAAC0SDtlAAAAFElEQVR42mNoSDhAEmIY1TAoNAAAdoDqAVZq3fcAAAAASUVORK5CYII=");

        void Answer(HttpListenerContext ctx)
        {
            // Checked before the body is read and before any token check, so these picture paths
            // need no token. Any GET path equal to "/" plus a video's videoPic, or a type-3
            // product's productPic, gets the same PNG.
            if (ctx.Request.HttpMethod == "GET" && (seed.videos.Any(v => "/" + v.videoPic == ctx.Request.Url.AbsolutePath)
                || seed.products.Any(p => p.type == 3 && "/" + p.productPic == ctx.Request.Url.AbsolutePath)))
            {
                ctx.Response.ContentType = "image/png";
                ctx.Response.ContentLength64 = CoverPng.Length;
                ctx.Response.OutputStream.Write(CoverPng, 0, CoverPng.Length);
                ctx.Response.Close();
                Log.WriteLine("GameServer: " + ctx.Request.Url.AbsolutePath.TrimStart('/') + " -> 200");
                return;
            }
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var form = new Dictionary<string, string>();
            // Body pairs come after the query pairs, so a key present in both takes the body's
            // value. For example, "?token=a" with body "token=b&page=2" gives token b. A piece
            // without "=" maps its key to "".
            foreach (string pair in (ctx.Request.Url.Query.TrimStart('?') + "&" + body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            string path = ctx.Request.Url.AbsolutePath;
            // The prefix "/midafen/" is 9 characters and ".htmls" is 6, hence 15. So
            // "/midafen/song/list.htmls" becomes "song/list", while any other path is kept whole
            // with its leading slash.
            string key = path.StartsWith("/midafen/") && path.EndsWith(".htmls") ? path.Substring(9, path.Length - 15) : path;
            JsonObject reply;
            int status = 200;
            lock (gate)
            {
                var q = new Req { Form = form };
                // User is null when the token is missing or matches no account.
                q.User = q.S("token") == null ? null : accounts.FirstOrDefault(a => a.token == q.S("token"));
                // Only an unknown route gives HTTP 404. A missing or unknown token on a route
                // outside open gives HTTP 200 with code "400" and message "token".
                if (!routes.TryGetValue(key, out Func<Req, JsonObject> handler)) { status = 404; reply = Fail("404", "no such path"); }
                else if (q.User == null && !open.Contains(key)) reply = Fail("400", "token");
                else
                {
                    // A throwing handler becomes code "400" with the exception's message, and the
                    // full exception is logged.
                    try { reply = handler(q); }
                    catch (Exception e) { reply = Fail("400", e.Message); Log.WriteLine("GameServer: " + key + ": " + e); }
                }
            }
            string json = reply.ToJsonString(JsonOptions);
            // Heartbeat and message polls are left out of the log. Every other reply is logged
            // with its code.
            if (key != "heartBeat/heartBeat" && key != "notice/messageInfo") Log.WriteLine("GameServer: " + key + " -> " + reply["code"]);
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        #endregion

        #region helpers
        class Req
        {
            public Dictionary<string, string> Form;
            public Account User;
            public string S(string k) => Form.TryGetValue(k, out string v) ? v : null;
            /// <summary>
            /// Strips every "G" before parsing, so "12G" gives 12. A missing or unparsable value
            /// gives d.
            /// </summary>
            public int I(string k, int d = 0) => int.TryParse(S(k)?.Replace("G", ""), out int v) ? v : d;
            /// <summary>
            /// Never below 1: "0", a negative value or a missing page all give 1, and a missing
            /// pageSize gives 10.
            /// </summary>
            public int Page => Math.Max(1, I("page", 1));
            public int PageSize => Math.Max(1, I("pageSize", 10));
        }

        /// <summary>The envelope {"code":"200","message":"success"} plus the members of extra (an anonymous object or a dictionary).</summary>
        static JsonObject Ok(object extra = null)
        {
            var r = new JsonObject { ["code"] = "200", ["message"] = "success" };
            if (extra != null)
                foreach (var kv in JsonSerializer.SerializeToNode(extra, JsonOptions).AsObject()) r[kv.Key] = kv.Value?.DeepClone();
            return r;
        }

        static JsonObject Fail(string code, string message) => new JsonObject { ["code"] = code, ["message"] = message };

        /// <summary>One page of rows as rowsKey, with the page count under sumKey; map gets the row and its 1-based index in the whole list.</summary>
        static JsonObject Paged<T>(IEnumerable<T> rows, Req q, Func<T, int, object> map, string sumKey = "sumPage", string rowsKey = "serviceInfo")
        {
            // Example: 23 rows, pageSize 10, page 3 gives skip 20, rows 21 to 23 with indexes 21
            // to 23, and sumPage (23 + 9) / 10 = 3. An empty list gives sumPage 0 and an empty
            // page, and a page past the end is empty.
            List<T> all = rows.ToList();
            int size = q.PageSize, skip = (q.Page - 1) * size;
            var page = all.Skip(skip).Take(size).Select((r, i) => map(r, skip + i + 1)).ToList();
            return Ok(new Dictionary<string, object> { [sumKey] = (all.Count + size - 1) / size, [rowsKey] = page });
        }

        int NextId() => ++lastId;
        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens.
        /// </summary>
        string NewToken() => Guid.NewGuid().ToString("N");
        static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");
        static DateTime Now => DateTime.Now;

        /// <summary>
        /// Tries an int first, then a double truncated toward zero (3.7 gives 3), then a numeric
        /// string ("42" gives 42). Null, objects, arrays and other values give 0.
        /// </summary>
        static int Int(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out double d)) return (int)d;
                if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
            }
            return 0;
        }

        /// <summary>
        /// Falls back to Int, so the string "2" gives 2.0 and anything unreadable gives 0.
        /// </summary>
        static double Dbl(JsonNode n) => n is JsonValue v && v.TryGetValue(out double d) ? d : Int(n);
        /// <summary>
        /// A string comes back unquoted, any other value as its JSON text (5 gives "5", true gives
        /// "true"), and null or non-values give "".
        /// </summary>
        static string Str(JsonNode n) => n is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : "";

        static JsonArray ParseArray(string s)
        {
            // Null, empty or invalid text, or valid JSON that is not an array, all give an empty
            // array.
            try { return JsonNode.Parse(s ?? "") as JsonArray ?? new JsonArray(); }
            catch (JsonException) { return new JsonArray(); }
        }

        static List<object> Corrections(JsonNode list) =>
            (list as JsonArray ?? new JsonArray()).Select(c => (object)new { noteId = Int(c?["noteId"]), time = Dbl(c?["time"]) }).ToList();

        /// <summary>The game's own level rule (GameManager.LevelOfIntegral): level n needs n * 100 more points to reach n + 1.</summary>
        static int Level(int totalIntegral)
        {
            // Example: 250 points: level 1 takes 100 (rest 150), and 150 is below 200, so level 2.
            // 300 reaches level 3 exactly. Negative totals count as 0, which is level 1.
            int level = 1, rest = Math.Max(totalIntegral, 0);
            while (rest >= level * 100) { rest -= level * 100; level++; }
            return level;
        }

        static bool Vip(Account a) => a.vipEnd != null && a.vipEnd > Now;
        /// <summary>
        /// 0 = never VIP, 1 = VIP now, 3 = expired.
        /// </summary>
        static int VipState(Account a) => a.vipEnd == null ? 0 : Vip(a) ? 1 : 3;
        static bool SignedToday(Account a) => a.signDays.Any(d => d.Date == Now.Date);

        /// <summary>A start of play: 1 = pay with coins (the client plays only when ldCoin &gt; 0), 2 = the VIP pays.</summary>
        static int PlayState(Account a) => Vip(a) ? 2 : 1;

        /// <summary>
        /// Negative amounts add nothing to either total.
        /// </summary>
        void AddIntegral(Account a, int n) { a.integral += Math.Max(n, 0); a.totalIntegral += Math.Max(n, 0); }

        /// <summary>
        /// The organization name is filled only when the account belongs to the seed organization.
        /// signState is 1 if signed in today, otherwise 2. vipEndTime is "" for an account that was
        /// never a VIP.
        /// </summary>
        object UserInfo(Account a) => new
        {
            token = a.token, name = a.name, sex = a.sex, ldCoin = a.ldCoin, integral = a.integral, totalIntegral = a.totalIntegral,
            headNumber = a.headNumber, phone = a.account, organization = a.organizationId == seed.organization.id ? seed.organization.name : "",
            organizationId = a.organizationId, city = a.city, birthday = a.birthday, vipState = VipState(a),
            vipEndTime = a.vipEnd?.ToString("yyyy-MM-dd") ?? "", vipResidueTime = VipDays(a), accountType = 1, tempNumber = a.tempNumber ?? "",
            userAccount = a.account, level = Level(a.totalIntegral), signState = SignedToday(a) ? 1 : 2
        };

        /// <summary>
        /// Rounds up: 29.2 days left gives 30. Expired or never-VIP accounts give 0.
        /// </summary>
        static int VipDays(Account a) => Vip(a) ? (int)Math.Ceiling((a.vipEnd.Value - Now).TotalDays) : 0;

        Song SongOf(int id) => seed.songs.FirstOrDefault(s => s.songId == id);

        string SongName(int id, int studyType = 1)
        {
            // Study types 4 and 7 name a video rather than a song. Unknown ids fall back to a
            // label ending in the id.
            if (studyType == 4 || studyType == 7) return seed.videos.FirstOrDefault(v => v.videoId == id)?.videoName ?? "视频 " + id;
            return SongOf(id)?.songName ?? "练习 " + id;
        }

        /// <summary>
        /// boolCollect is the string "True" or "False", depending on whether u has the song in any
        /// folder.
        /// </summary>
        object SongRow(Song s, Account u, int courseId) => new
        {
            courseId, songId = s.songId, songName = s.songName, songLevel = s.songLevel,
            boolCollect = favourites.Any(f => f.account == u.account && f.songId == s.songId) ? "True" : "False",
            tasteState = s.tasteState, drumState = s.drumState, songDifficulty = s.songDifficulty
        };

        object ShareRow(Song s, Account u) => new
        {
            songId = s.songId, songName = s.songName, authorName = accounts.FirstOrDefault(a => a.account == s.author)?.name ?? "",
            tasteState = s.tasteState, drumState = s.drumState, songDifficulty = s.songDifficulty, state = s.shared ? 1 : 2
        };

        /// <summary>
        /// state is always 1.
        /// </summary>
        object StudentRow(Account a) => new { account = a.account, token = a.token, name = a.name, headNumber = a.headNumber, state = 1, totalIntegral = a.totalIntegral };

        IEnumerable<Record> Ended(Account a) => records.Where(r => r.account == a.account && r.end != null);

        /// <summary>
        /// The highest-scoring ended record of plain play, leaving out class and homework attempts.
        /// OrderByDescending is stable, so a tie goes to the earliest record. Returns null if there
        /// is none.
        /// </summary>
        Record Best(Account a, int songId) => Ended(a).Where(r => r.songId == songId && r.homeworkId == 0 && r.classId == 0).OrderByDescending(r => r.score).FirstOrDefault();

        List<Folder> FoldersOf(Account u)
        {
            // The first call for an account without folders creates a default folder, which uses
            // up an id. After that the list is never empty.
            if (!folders.Any(f => f.account == u.account)) folders.Add(new Folder { id = NextId(), account = u.account, name = "默认分类" });
            return folders.Where(f => f.account == u.account).ToList();
        }

        string NewSmsCode(string phone)
        {
            // Always six digits, from 100000 to 999999.
            string code = random.Next(100000, 1000000).ToString();
            smsCodes[phone] = code;
            LastSmsCode = code;
            Log.WriteLine("GameServer: SMS code for " + phone + ": " + code);
            return code;
        }

        bool CheckSms(string phone, string code)
        {
            // A wrong code leaves the pending code in place. A matching one is removed, so each
            // code works once.
            if (phone == null || code == null || !smsCodes.TryGetValue(phone, out string c) || c != code) return false;
            smsCodes.Remove(phone);
            return true;
        }
        #endregion
    }
}
