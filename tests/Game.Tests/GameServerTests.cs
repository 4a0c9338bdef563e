using System.IO;
using System.Text.RegularExpressions;
using LitJson;
using MidaFenServer;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class GameServerTests
{
    /// <summary>Posts a form the way MidaFenGameNet.GetInfo does (WWWForm, UnityWebRequest.Post) and parses the reply with LitJson.</summary>
    private static JsonData Post(GameServer server, string path, params string[] fields)
    {
        WWWForm form = new WWWForm();
        for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
        UnityWebRequest request = UnityWebRequest.Post("http://127.0.0.1:" + server.Port + "/midafen/" + path + ".htmls", form);
        request.SendWebRequest();
        Assert.Equal(200, request.responseCode);
        return JsonMapper.ToObject(request.downloadHandler.text);
    }

    private static bool Success(JsonData data) => data["code"].ToString() == "200" && data["message"].ToString() == "success";

    /// <summary>Logs in and reads the reply as LoginWindow.LoginServer does.</summary>
    private static UserInfo Login(GameServer server, string account, string password)
    {
        JsonData data = Post(server, "login/login", "addressIp", "127.0.0.1", "userAccount", account, "passWord", password);
        Assert.True(Success(data));
        UserInfo userInfo = JsonMapper.ToObject<UserInfo>(data["serviceInfo"].ToJson());
        userInfo.contentTime = data["contentTime"].ToString();
        userInfo.classType = data["classType"].ToString();
        return userInfo;
    }

    [Fact]
    public void RegisterWithThePrintedCodeThenLogIn()
    {
        GameServer server = new GameServer();
        StringWriter console = new StringWriter();
        server.Log = TextWriter.Synchronized(console);
        server.Start(0);
        try
        {
            const string phone = "13812345678";
            Assert.True(Success(Post(server, "login/code", "phone", phone, "type", "1")));
            string printed = Regex.Match(console.ToString(), phone + @": (\d+)").Groups[1].Value;
            Assert.Equal(server.SmsCode(phone), printed);

            string wrongCode = printed == "000000" ? "111111" : "000000";
            Assert.Equal("400", Post(server, "login/registerUser", "name", "新同学", "phone", phone, "password", "pw1", "number", wrongCode)["code"].ToString());
            Assert.True(Success(Post(server, "login/registerUser", "name", "新同学", "phone", phone, "password", "pw1", "number", printed)));
            Assert.Equal("402", Post(server, "login/registerUser", "name", "新同学", "phone", phone, "password", "pw1", "number", printed)["code"].ToString());

            JsonData wrong = Post(server, "login/login", "addressIp", "", "userAccount", phone, "passWord", "nope");
            Assert.Equal("400", wrong["code"].ToString());
            Assert.Equal("2", wrong["message"].ToString());

            UserInfo user = Login(server, phone, "pw1");
            Assert.Equal("新同学", user.name);
            Assert.Equal(phone, user.userAccount);
            Assert.False(string.IsNullOrEmpty(user.token));
            Assert.Equal(0, user.ldCoin);
            Assert.Equal(0, user.vipState);
            JsonData beat = Post(server, "heartBeat/heartBeat", "token", user.token, "tempNumber", user.tempNumber);
            Assert.Equal("1", beat["serverInfo"]["state"].ToString());
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void StartOfPlayHasNoCoinsUntilTheTestGrantsThem()
    {
        GameServer server = new GameServer();
        server.Log = TextWriter.Null;
        server.Start(0);
        try
        {
            UserInfo user = Login(server, "13900000002", "123456");
            // HandleSongFuction.SaveStartServer's rule for playing
            bool Plays()
            {
                JsonData data = Post(server, "records/saveRecord", "songId", "101", "studyType", "1", "songSpeed", "80", "token", user.token, "upLevelId", "48", "state", "0");
                Assert.True(Success(data));
                int ldCoin = int.Parse(data["ldCoin"].ToString());
                int state = int.Parse(data["state"].ToString());
                Assert.False(string.IsNullOrEmpty(data["serviceInfo"].ToString()));
                return (state == 1 && ldCoin > 0) || state == 2 || user.vipState == 1;
            }
            Assert.False(Plays());
            Assert.False(Plays());
            server.GrantCoins("13900000002", 5);
            Assert.True(Plays());
            Assert.Equal(5, Login(server, "13900000002", "123456").ldCoin);
        }
        finally { server.Stop(); }
    }
}
