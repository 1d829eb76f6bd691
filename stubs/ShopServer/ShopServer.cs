// A small working replacement of the shop server (the fixed host that IUrl.root names): an HTTP server on 127.0.0.1 that
// answers the `controller=...&action=...` requests the program sends, from its own data files (data/) and from what
// clients post to it, kept in a state folder (users, sessions, feedback).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>Marks a method that answers one action: JObject Name(NameValueCollection query, NameValueCollection form).</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class ActionAttribute : Attribute
{
    public readonly string Name;
    public ActionAttribute(string name) { Name = name; }
}

public partial class ShopServer
{
    readonly HttpListener listener = new HttpListener();
    readonly string dataDir, stateDir;
    readonly object gate = new object();
    public readonly string BaseUrl;

    public ShopServer(int port, string stateDir)
    {
        dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        this.stateDir = stateDir;
        Directory.CreateDirectory(stateDir);
        BaseUrl = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(BaseUrl);
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        string state = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state");
        var server = new ShopServer(port, state);
        server.listener.Start();
        Console.WriteLine("shop server on " + server.BaseUrl + "index.php?  state in " + state);
        while (true)
        {
            HttpListenerContext ctx = server.listener.GetContext();
            try { server.Handle(ctx); }
            catch (Exception e) { Console.WriteLine(e); ctx.Response.StatusCode = 500; ctx.Response.Close(); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        if (path.StartsWith("files/"))
        {
            string file = Path.Combine(dataDir, "files", Path.GetFileName(path));
            if (!File.Exists(file)) file = Path.Combine(stateDir, "files", Path.GetFileName(path));
            if (!File.Exists(file) && file.EndsWith(".png")) file = Path.Combine(dataDir, "files", "blank.png");
            Send(ctx, File.Exists(file) ? File.ReadAllBytes(file) : null, "image/png");
            return;
        }
        byte[] asset = Asset(path);
        if (asset != null)
        {
            Send(ctx, asset, "application/octet-stream");
            return;
        }
        NameValueCollection query = ctx.Request.QueryString;
        NameValueCollection form = new NameValueCollection();
        if (ctx.Request.HttpMethod == "POST")
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());
        }
        JObject reply;
        lock (gate) reply = Answer(query["action"] ?? "", query, form);
        Console.WriteLine(ctx.Request.HttpMethod + " " + query["action"] + " -> " + reply["code"]);
        Send(ctx, Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)), "application/json; charset=utf-8");
    }

    static void Send(HttpListenerContext ctx, byte[] body, string type)
    {
        if (body == null) ctx.Response.StatusCode = 404;
        else
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }
        ctx.Response.Close();
    }

    static JObject Ok(JToken data) { return new JObject { ["code"] = "200", ["data"] = data }; }
    static JObject Fail(string message) { return new JObject { ["code"] = "100", ["data"] = message }; }

    Dictionary<string, System.Reflection.MethodInfo> actions;

    JObject Answer(string action, NameValueCollection query, NameValueCollection form)
    {
        if (actions == null)
        {
            actions = new Dictionary<string, System.Reflection.MethodInfo>();
            foreach (var m in GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                foreach (ActionAttribute a in m.GetCustomAttributes(typeof(ActionAttribute), false))
                    actions[a.Name] = m;
        }
        if (!actions.TryGetValue(action, out var method)) return Fail("unknown action " + action);
        return (JObject)method.Invoke(this, new object[] { query, form });
    }

    [Action("register")] JObject Register(NameValueCollection query, NameValueCollection form) { return Register(form["username"], form["password"], form["password_confirm"]); }
    [Action("login")] JObject Login(NameValueCollection query, NameValueCollection form) { return Login(form["username"], form["password"]); }
    [Action("getAdList")]
    JObject AdList(NameValueCollection query, NameValueCollection form)
    {
        return Ok(new JArray(Data("ads").Select(ad => { var a = (JObject)ad.DeepClone(); a["content"] = BaseUrl + a["content"]; return a; })));
    }

    JArray Data(string name) { return JArray.Parse(File.ReadAllText(Path.Combine(dataDir, name + ".json"))); }

    JArray State(string name)
    {
        string file = Path.Combine(stateDir, name + ".json");
        return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
    }

    void Save(string name, JArray rows) { File.WriteAllText(Path.Combine(stateDir, name + ".json"), rows.ToString()); }

    JObject Register(string user, string password, string confirm)
    {
        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password)) return Fail("用户名和密码不能为空");
        if (password != confirm) return Fail("两次输入的密码不一致");
        JArray users = State("users");
        if (users.Any(u => (string)u["username"] == user)) return Fail("用户名已存在");
        users.Add(new JObject { ["uid"] = (users.Count + 1).ToString(), ["username"] = user, ["password"] = password });
        Save("users", users);
        return Ok("注册成功");
    }

    JObject Login(string user, string password)
    {
        JToken found = State("users").FirstOrDefault(u => (string)u["username"] == user && (string)u["password"] == password);
        if (found == null) return Fail("用户名或密码错误");
        string token = Guid.NewGuid().ToString("N");
        JArray sessions = State("sessions");
        sessions.Add(new JObject { ["token"] = token, ["uid"] = found["uid"] });
        Save("sessions", sessions);
        JObject reply = Ok(token);
        reply["uid"] = found["uid"];
        return reply;
    }

    string UidOf(string token)
    {
        return (string)State("sessions").FirstOrDefault(s => (string)s["token"] == token)?["uid"];
    }

    [Action("createSuggestion")]
    JObject Suggest(NameValueCollection query, NameValueCollection form)
    {
        string uid = UidOf(form["token"]);
        if (uid == null || uid != form["uid"]) return Fail("请先登录");
        if (string.IsNullOrEmpty(form["content"])) return Fail("内容不能为空");
        JArray rows = State("feedback");
        rows.Add(new JObject { ["uid"] = uid, ["title"] = form["title"], ["content"] = form["content"], ["time"] = form["time"] });
        Save("feedback", rows);
        return Ok("提交成功");
    }
}
