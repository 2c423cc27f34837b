// Stand-in phone server: a plain replacement of the phone server the add-in's Session talks to (the real one
// commands phones and can't be had here). It keeps users (from a data file), sessions, phone books, presence and
// calls in memory, queues events for GetEvents, serves the update XML and file, places no real calls, and prints
// one line for each command it handles (passwords left out).
//
// Wire format (both sides are ours): GET /cgi-bin/gadgetapi?cmd=<Command>&user=..&session=..&... (GetEvents:
// /cgi-bin/gadgetapi/GetEvents?user=..&session=..), SavePicture as a multipart POST to /cgi-bin/gadgetapi.
// Every answer is <gadgetapi cmd="X" result="ok">children</gadgetapi> or result="error" error="text".
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

// Option pairs from the command line override the defaults. A PhoneServer is built from the users
// file and served through Kestrel on three loopback ports, two of them over HTTPS with the PEM
// certificate. Handle merges query and form fields and runs each command under one lock. Every
// command except Getversion and Login must name a session together with that session's user.
// SetPresence, Logout and MkCall queue event elements on the eventing sessions of the accounts
// they concern and complete those sessions' signals, so a waiting GetEvents returns at once
// instead of after the poll interval. Stopping the app wakes every waiter.
var opt = new Dictionary<string, string>
{
    ["users"] = "users.txt", ["cert"] = "cert/server.crt", ["key"] = "cert/server.key",
    ["version"] = "1.0.0.0", ["http-port"] = "8801", ["https-port"] = "8802", ["update-port"] = "443", ["poll-seconds"] = "20",
};
for (int i = 0; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];

var server = new PhoneServer(opt["users"], opt["version"], int.Parse(opt["poll-seconds"]));
var cert = X509Certificate2.CreateFromPemFile(opt["cert"], opt["key"]);
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    // Loopback only (127.0.0.1 and ::1).
    k.ListenLocalhost(int.Parse(opt["http-port"]));
    k.ListenLocalhost(int.Parse(opt["https-port"]), l => l.UseHttps(cert));
    k.ListenLocalhost(int.Parse(opt["update-port"]), l => l.UseHttps(cert));
});
var app = builder.Build();
app.Lifetime.ApplicationStopping.Register(server.WakeAll);
app.MapMethods("/cgi-bin/gadgetapi", new[] { "GET", "POST" }, (Func<HttpContext, Task<IResult>>)server.Handle);
app.MapGet("/cgi-bin/gadgetapi/GetEvents", (Func<HttpContext, Task<IResult>>)(ctx => server.GetEvents(ctx, app.Lifetime.ApplicationStopping)));
app.MapGet("/management/downloads/{file}", server.Download);
app.Run();

class Account
{
    public string Name, Password, Extension;
    public int Presence = 1, Imported;
    public DateTime PresenceTime = DateTime.Now;
    public readonly Dictionary<string, Dictionary<string, string>> Book = new();
}

class Sess
{
    public string Id;
    public Account User;
    public bool Eventing;
    public readonly List<XElement> Events = new();
    public TaskCompletionSource Signal = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void Wake()
    {
        Signal.TrySetResult();
        Signal = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}

class PhoneServer
{
    private readonly object _gate = new();
    private readonly Dictionary<string, Account> _users = new();
    private readonly Dictionary<string, Sess> _sessions = new();
    private readonly string _offeredVersion;
    private readonly int _pollSeconds;

    public PhoneServer(string usersFile, string offeredVersion, int pollSeconds)
    {
        foreach (var line in File.ReadAllLines(usersFile))
        {
            var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (f.Length < 3 || f[0].StartsWith('#')) continue;
            _users[f[0]] = new Account { Name = f[0], Password = f[1], Extension = f[2] };
        }
        _offeredVersion = offeredVersion;
        _pollSeconds = pollSeconds;
        Console.WriteLine($"stand-in phone server: {_users.Count} users from {usersFile}, offering update {offeredVersion}");
    }

    private static bool IsWeak(string password) => password.Length < 8;

    private static IResult Answer(string cmd, string error, params object[] content)
    {
        var x = new XElement("gadgetapi", new XAttribute("cmd", cmd), new XAttribute("result", error == null ? "ok" : "error"), content);
        if (error != null) x.Add(new XAttribute("error", error));
        return Results.Text(x.ToString(SaveOptions.DisableFormatting), "text/xml");
    }

    private static void Print(string cmd, IEnumerable<KeyValuePair<string, string>> p, string outcome) =>
        Console.WriteLine(string.Join(" ", new[] { DateTime.Now.ToString("HH:mm:ss"), cmd }.Concat(p.Where(kv => kv.Key != "cmd" && !kv.Key.StartsWith("gsPass"))
            .Select(kv => kv.Value.Contains(' ') ? $"{kv.Key}=\"{kv.Value}\"" : $"{kv.Key}={kv.Value}")).Append("-> " + outcome)));

    private XElement PresenceOf(Account a, bool initial)
    {
        var x = new XElement("presence", new XAttribute("user", a.Name), new XAttribute("state", a.Presence),
            new XAttribute("online", _sessions.Values.Any(s => s.User == a) ? "1" : "0"), new XAttribute("inout", "0"),
            new XAttribute("calltype", ""), new XAttribute("callstate", "0"), new XAttribute("connected", "1"));
        if (!initial) x.Add(new XAttribute("ptext", ""), new XAttribute("ptime", a.PresenceTime.ToString("o")));
        return x;
    }

    private void Enqueue(Account a, XElement ev, Sess except = null)
    {
        foreach (var s in _sessions.Values.Where(s => s.User == a && s != except && s.Eventing))
        {
            s.Events.Add(new XElement(ev));
            s.Wake();
        }
    }

    public void WakeAll()
    {
        lock (_gate) foreach (var s in _sessions.Values) s.Wake();
    }

    public async Task<IResult> Handle(HttpContext ctx)
    {
        var p = ctx.Request.Query.ToDictionary(q => q.Key, q => q.Value.LastOrDefault(v => v != "") ?? "");
        IFormFile picture = null;
        if (HttpMethods.IsPost(ctx.Request.Method) && ctx.Request.HasFormContentType)
        {
            var form = await ctx.Request.ReadFormAsync();
            foreach (var f in form) p[f.Key] = f.Value.ToString();
            picture = form.Files.GetFile("picture");
        }
        string cmd = p.GetValueOrDefault("cmd", "");
        string outcome;
        IResult result;
        lock (_gate) (result, outcome) = Run(cmd, p, picture);
        Print(cmd, p, outcome);
        return result;
    }

    private (IResult, string) Run(string cmd, Dictionary<string, string> p, IFormFile picture)
    {
        string user = p.GetValueOrDefault("user", "");
        if (cmd == "Getversion")
            return (Answer(cmd, null, new XElement("version", new XAttribute("branding", "stand-in"), new XAttribute("application", "phone server"),
                new XAttribute("platformType", "linux"), new XAttribute("version", "1.0.0"), new XAttribute("variant", "standard"))), "ok");
        if (cmd == "Login")
        {
            if (!_users.TryGetValue(user, out var a) || a.Password != p.GetValueOrDefault("gsPass"))
                return (Answer(cmd, "Wrong user name or password"), "error: wrong user name or password");
            var s = new Sess { Id = Guid.NewGuid().ToString("N")[..12], User = a };
            _sessions[s.Id] = s;
            return (Answer(cmd, null, new XElement("session", new XAttribute("id", s.Id), new XAttribute("weak", IsWeak(a.Password) ? "1" : "0"))),
                $"ok session={s.Id}{(IsWeak(a.Password) ? " (weak password)" : "")}");
        }
        if (!_sessions.TryGetValue(p.GetValueOrDefault("session", ""), out var sess) || sess.User.Name != user)
            return (Answer(cmd, "Invalid session"), "error: invalid session");
        var u = sess.User;
        switch (cmd)
        {
            case "Logout":
                _sessions.Remove(sess.Id);
                sess.Wake();
                Enqueue(u, PresenceOf(u, false));
                return (Answer(cmd, null), "ok");
            case "EventStart":
                sess.Eventing = true;
                return (Answer(cmd, null), "ok");
            case "EventStop":
                sess.Eventing = false;
                sess.Events.Clear();
                sess.Wake();
                return (Answer(cmd, null), "ok");
            case "GetPresenceXml":
                return (Answer(cmd, null, PresenceOf(u, true)), $"ok state={u.Presence}");
            case "SetPresence":
                if (!int.TryParse(p.GetValueOrDefault("state"), out int state) || state < 1 || state > 9)
                    return (Answer(cmd, "Unknown presence state"), "error: unknown presence state");
                u.Presence = state;
                u.PresenceTime = DateTime.Now;
                Enqueue(u, PresenceOf(u, false));
                return (Answer(cmd, null), $"ok {u.Name} is now in state {state}");
            case "MkCall":
                string number = p.GetValueOrDefault("number", "");
                if (number.Length == 0) return (Answer(cmd, "No number"), "error: no number");
                long now = DateTime.Now.Ticks;
                Enqueue(u, new XElement("call", new XAttribute("caller", u.Name), new XAttribute("called", number),
                    new XAttribute("timestamp", now), new XAttribute("incoming", "0")), sess);
                var callee = _users.Values.FirstOrDefault(a => a.Extension == number);
                if (callee != null)
                    Enqueue(callee, new XElement("call", new XAttribute("caller", u.Name), new XAttribute("called", number),
                        new XAttribute("timestamp", now), new XAttribute("incoming", "1")));
                return (Answer(cmd, null), $"ok calling {number}{(callee != null ? " (" + callee.Name + ")" : "")} for {u.Name}");
            case "ChangePw":
                if (p.GetValueOrDefault("gsPass") != u.Password) return (Answer(cmd, "Wrong old password"), "error: wrong old password");
                string newPassword = p.GetValueOrDefault("gsPassNew", "");
                if (IsWeak(newPassword)) return (Answer(cmd, "The new password is too weak"), "error: new password too weak");
                u.Password = newPassword;
                return (Answer(cmd, null), "ok password changed");
            case "PhBookImportStage":
                if (p.GetValueOrDefault("stage") == "start") u.Imported = 0;
                return (Answer(cmd, null), $"ok {p.GetValueOrDefault("stage")}: {u.Imported} imported, phone book of {u.Name} has {u.Book.Count} entries");
            case "PhBookImport":
                string objid = p.GetValueOrDefault("objid", "");
                if (objid.Length == 0) return (Answer(cmd, "No objid"), "error: no objid");
                u.Book[objid] = p.Where(kv => kv.Key is not ("cmd" or "user" or "session")).ToDictionary(kv => kv.Key, kv => kv.Value);
                u.Imported++;
                return (Answer(cmd, null), $"ok phone book of {u.Name} has {u.Book.Count} entries");
            case "SavePicture":
                if (!u.Book.TryGetValue(p.GetValueOrDefault("objid", ""), out var entry) || picture == null)
                    return (Answer(cmd, "No such entry or no picture"), "error: no such entry or no picture");
                entry["picture"] = picture.Length + " bytes";
                return (Answer(cmd, null), $"ok picture of {p["objid"]}: {picture.Length} bytes");
            case "DirectoryDelete":
                int before = u.Book.Count;
                if (p.GetValueOrDefault("all") == "true") u.Book.Clear();
                else u.Book.Remove(p.GetValueOrDefault("objid", ""));
                return (Answer(cmd, null), $"ok deleted {before - u.Book.Count}, phone book of {u.Name} has {u.Book.Count} entries");
        }
        return (Answer(cmd, "Unknown command"), "error: unknown command");
    }

    public async Task<IResult> GetEvents(HttpContext ctx, CancellationToken stopping)
    {
        var p = ctx.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
        Task signal;
        lock (_gate)
        {
            if (!_sessions.TryGetValue(p.GetValueOrDefault("session", ""), out var s) || s.User.Name != p.GetValueOrDefault("user"))
            {
                Print("GetEvents", p, "error: invalid session");
                return Answer("GetEvents", "Invalid session");
            }
            signal = s.Events.Count > 0 || stopping.IsCancellationRequested ? Task.CompletedTask : s.Signal.Task;
        }
        await Task.WhenAny(signal, Task.Delay(TimeSpan.FromSeconds(_pollSeconds), ctx.RequestAborted));
        List<XElement> events;
        lock (_gate)
        {
            if (!_sessions.TryGetValue(p["session"], out var s) || !s.Eventing) events = new();
            else { events = s.Events.ToList(); s.Events.Clear(); }
        }
        Print("GetEvents", p, $"ok {events.Count} events{string.Concat(events.Select(e => " " + e.ToString(SaveOptions.DisableFormatting)))}");
        return Answer("GetEvents", null, events);
    }

    public IResult Download(string file)
    {
        string name = Path.GetFileNameWithoutExtension(file);
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} download {file}");
        if (file.EndsWith(".xml"))
        {
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement("item", new XElement("version", _offeredVersion), new XElement("url", name + ".exe")));
            return Results.Text(doc.Declaration + "\n" + doc.Root, "text/xml");
        }
        if (file.EndsWith(".exe"))
            return Results.Bytes(System.Text.Encoding.UTF8.GetBytes($"stand-in update package {name} {_offeredVersion}\n"), "application/octet-stream", file);
        return Results.NotFound();
    }
}
