// Stand-in for the game's backend server (APIClient.baseURL), which is not part of this repo and
// is not rebuilt. It answers what APIClient and DateTimeHelper send through SimpleWWWClient/WWW:
//   POST /save-email   (email, language)          -> {"id":N}  (same id again for a known address)
//   POST /change-email (userId, oldEmail, newEmail) -> {"id":N}  (404 for an unknown userId)
//   POST /achievement  (userId, number)           -> ok        (404 for an unknown userId)
//   GET  /server                                  -> UTC now, ISO 8601 "o" form, plain text
// Listens on 127.0.0.1 only and never forwards anything. It also serves as the HTTP proxy target
// for the fixed baseURL (http_proxy=http://127.0.0.1:PORT): absolute-form request targets are
// accepted and only the path's ending is matched, so any base path prefix is ignored.
// Users and progress live in memory while it runs, and in the file env API_SERVER_USERS names, if
// any, so the ids it gave out stay known across runs; every request is logged to stdout.
// Port: first argument, else env API_SERVER_PORT, else 8085.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    static readonly object Gate = new object();
    static readonly Dictionary<int, string> Emails = new Dictionary<int, string>();
    static readonly Dictionary<int, SortedSet<int>> Progress = new Dictionary<int, SortedSet<int>>();
    static int nextId = 1;
    static readonly string UsersFile = Environment.GetEnvironmentVariable("API_SERVER_USERS");

    static int Main(string[] args)
    {
        string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("API_SERVER_PORT");
        int port = 8085;
        if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port)) { Console.Error.WriteLine("bad port: " + portText); return 2; }
        LoadUsers();
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Log("API stand-in listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    // One line a user: id, e-mail and the finished case numbers, tab-separated.
    static void LoadUsers()
    {
        if (string.IsNullOrEmpty(UsersFile) || !File.Exists(UsersFile)) return;
        foreach (string line in File.ReadAllLines(UsersFile))
        {
            string[] p = line.Split('\t');
            if (p.Length < 2 || !int.TryParse(p[0], out int id)) continue;
            Emails[id] = p[1];
            Progress[id] = new SortedSet<int>(System.Linq.Enumerable.Select(p.Length > 2 ? p[2].Split(',', StringSplitOptions.RemoveEmptyEntries) : new string[0], int.Parse));
            nextId = Math.Max(nextId, id + 1);
        }
        Log("loaded " + Emails.Count + " users from " + UsersFile);
    }

    static void SaveUsers()
    {
        if (string.IsNullOrEmpty(UsersFile)) return;
        File.WriteAllLines(UsersFile, System.Linq.Enumerable.Select(Emails, kv => kv.Key + "\t" + kv.Value + "\t" + string.Join(",", Progress[kv.Key])));
    }

    static void Log(string line) => Console.WriteLine(DateTime.UtcNow.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + line);

    static void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = client.SendTimeout = 10000;
                Stream s = client.GetStream();
                string head = ReadHead(s);
                if (head == null) return;
                string[] lines = head.Split("\r\n");
                string[] req = lines[0].Split(' ');
                if (req.Length < 3) { Reply(s, 400, "bad request line"); return; }
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 1; i < lines.Length; i++)
                {
                    int c = lines[i].IndexOf(':');
                    if (c > 0) headers[lines[i].Substring(0, c).Trim()] = lines[i].Substring(c + 1).Trim();
                }
                if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                byte[] body = ReadBody(s, headers);
                headers.TryGetValue("Content-Type", out string type);
                var form = ParseForm(Encoding.UTF8.GetString(body), type ?? "");
                string method = req[0].ToUpperInvariant(), target = req[1];
                int status; string answer;
                lock (Gate)
                {
                    (status, answer) = Handle(method, PathOf(target), form);
                    if (status == 200 && method == "POST") SaveUsers();
                }
                string shown = string.Join(", ", System.Linq.Enumerable.Select(form, kv => kv.Key + "=" + kv.Value));
                Log(method + " " + target + (shown.Length > 0 ? " {" + shown + "}" : "") + " -> " + status + " " + answer);
                Reply(s, status, answer);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is InvalidDataException)
            {
                Log("connection error: " + e.Message);
            }
        }
    }

    // Absolute-form (proxy) or origin-form target -> path without query.
    static string PathOf(string target)
    {
        if (Uri.TryCreate(target, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https")) target = uri.AbsolutePath;
        return target.Split('?', '#')[0].TrimEnd('/');
    }

    static (int, string) Handle(string method, string path, Dictionary<string, string> f)
    {
        if (method == "GET" && path.EndsWith("/server"))
            return (200, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
        if (method != "POST") return (404, "not found");
        if (path.EndsWith("/save-email"))
        {
            if (!f.TryGetValue("email", out string email) || email.Length == 0) return (400, "missing email");
            foreach (var kv in Emails)
                if (string.Equals(kv.Value, email, StringComparison.OrdinalIgnoreCase)) return (200, "{\"id\":" + kv.Key + "}");
            int id = nextId++;
            Emails[id] = email;
            Progress[id] = new SortedSet<int>();
            Log("registered user " + id + " <" + email + "> language=" + (f.TryGetValue("language", out string lang) ? lang : ""));
            return (200, "{\"id\":" + id + "}");
        }
        if (path.EndsWith("/change-email"))
        {
            if (!TryInt(f, "userId", out int id) || !f.TryGetValue("newEmail", out string newEmail) || newEmail.Length == 0) return (400, "missing userId or newEmail");
            if (!Emails.TryGetValue(id, out string old)) return (404, "unknown user");
            if (f.TryGetValue("oldEmail", out string claimed) && !string.Equals(claimed, old, StringComparison.OrdinalIgnoreCase))
                Log("note: oldEmail <" + claimed + "> differs from stored <" + old + ">");
            Emails[id] = newEmail;
            Log("user " + id + " email <" + old + "> -> <" + newEmail + ">");
            return (200, "{\"id\":" + id + "}");
        }
        if (path.EndsWith("/achievement"))
        {
            if (!TryInt(f, "userId", out int id) || !TryInt(f, "number", out int number)) return (400, "missing userId or number");
            if (!Progress.TryGetValue(id, out var done)) return (404, "unknown user");
            done.Add(number);
            Log("user " + id + " finished case " + number + "; done: [" + string.Join(",", done) + "]");
            return (200, "ok");
        }
        return (404, "not found");
    }

    static bool TryInt(Dictionary<string, string> f, string key, out int value) =>
        int.TryParse(f.TryGetValue(key, out string text) ? text : null, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

    static string ReadHead(Stream s)
    {
        var sb = new StringBuilder();
        int b;
        while ((b = s.ReadByte()) >= 0)
        {
            sb.Append((char)b);
            if (sb.Length > 65536) throw new InvalidDataException("header too large");
            if (sb.Length >= 4 && sb[sb.Length - 1] == '\n' && sb.ToString(sb.Length - 4, 4) == "\r\n\r\n")
                return sb.ToString(0, sb.Length - 4);
        }
        return null;
    }

    static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
    {
        // Chunked request bodies are refused here, whereas every HTTP/1.1 recipient must be able
        // to parse the chunked transfer coding. The thrown InvalidDataException is caught in
        // Serve, which logs it and closes the socket without sending any reply. Only bodies sized
        // by Content-Length are read.
        if (headers.TryGetValue("Transfer-Encoding", out string te)) throw new InvalidDataException("Transfer-Encoding " + te + " not supported");
        if (!headers.TryGetValue("Content-Length", out string cl) || !int.TryParse(cl, out int len) || len <= 0) return new byte[0];
        if (len > 1 << 20) throw new InvalidDataException("body too large");
        var buf = new byte[len];
        s.ReadExactly(buf);
        return buf;
    }

    // x-www-form-urlencoded (also assumed when no Content-Type is sent) or multipart/form-data.
    static Dictionary<string, string> ParseForm(string body, string type)
    {
        var form = new Dictionary<string, string>();
        int bi = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && bi >= 0)
        {
            string boundary = "--" + type.Substring(bi + 9).Split(';')[0].Trim().Trim('"');
            foreach (string part in body.Split(boundary))
            {
                int split = part.IndexOf("\r\n\r\n");
                int ni = part.IndexOf("name=\"");
                if (split < 0 || ni < 0 || ni > split) continue;
                string value = part.Substring(split + 4);
                form[part.Substring(ni + 6, part.IndexOf('"', ni + 6) - ni - 6)] = value.EndsWith("\r\n") ? value[..^2] : value;
            }
            return form;
        }
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }

    static void Reply(Stream s, int status, string body)
    {
        string reason = status == 200 ? "OK" : status == 400 ? "Bad Request" : status == 404 ? "Not Found" : "Error";
        string type = body.StartsWith("{") ? "application/json" : "text/plain";
        byte[] data = Encoding.UTF8.GetBytes(body);
        // Every reply asks to close the connection and Serve then disposes the client. Unlike an
        // HTTP/1.1 connection that stays open, no second request is ever read on the same socket.
        string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n";
        s.Write(Encoding.ASCII.GetBytes(head));
        s.Write(data);
    }
}
