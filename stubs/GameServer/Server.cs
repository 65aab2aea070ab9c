// Stand-in for the game's server: answers the client's API from data files, serves static files.
//   /api/<action>          reply = data/<action>.json (master_data_<name> and trans_data: the plain
//                          tables data/master/<name>.json and data/master/trans.json), with
//                          "status":200 and "message":"" added when the file has none, AES-encrypted
//                          as base64 text. No file: HTTP 404. A file holding a JSON array answers
//                          its replies in turn, then keeps answering the last one.
//                          A request field picks a variant first: for a body {"type":1} the file
//                          data/<action>.type=1.json is answered when it exists.
//   any other GET path     the file data/static/<path>, as it is. A missing file under
//                          /AssetBundle/<version>/ (the game's asset host) or /contents/<env>/<user>/
//                          (the AlmeFen samples' host) is a placeholder bundle: the text
//                          "<its path below that folder>\n" (the asset list, *.txt.gz, is not made up).
// In a reply file "{server}" stands for this server's own address (http://127.0.0.1:<port>), and
// "{now}", "{now+N}", "{now-N}" for the Unix time in seconds now, or N seconds later or earlier.
// One line is printed per request: method, path, HTTP status (and API status), request body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server
    {
        private const string API = "/api/";

        private static readonly JsonSerializerOptions Output = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly string[] dirs;
        private readonly Dictionary<string, int> turns = new Dictionary<string, int>();
        private readonly object gate = new object();

        public string BaseUrl { get; private set; }

        // dirs: data folders, the first that has a file wins.
        public Server(int port, string[] dirs)
        {
            this.dirs = dirs;
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
        }

        // The data folders for a data/ folder and a scenario (none when empty): the scenario's folder,
        // scenarios/<scenario>/ beside data/, is looked in first.
        public static string[] Folders(string dataDir, string scenario)
        {
            return string.IsNullOrEmpty(scenario)
                ? new[] { dataDir }
                : new[] { Path.Combine(Path.GetDirectoryName(dataDir), "scenarios", scenario), dataDir };
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            listener.Close();
        }

        // JSON text without spaces, non-ASCII kept as it is.
        public static string Compact(string json)
        {
            return JsonNode.Parse(json).ToJsonString(Output);
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string line;
            byte[] reply = null;
            try
            {
                line = path.StartsWith(API) ? Api(context, path.Substring(API.Length).Trim('/'), out reply) : Static(context, path, out reply);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                line = "500 " + e.GetType().Name + ": " + e.Message;
            }
            // The line is printed before the body goes out, so whoever reads the reply sees it printed.
            Console.WriteLine(request.HttpMethod + " " + path + " " + line);
            try
            {
                if (reply != null)
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private string Api(HttpListenerContext context, string action, out byte[] reply)
        {
            reply = null;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string shown = string.Empty;
            JsonObject fields = null;
            if (body.Length > 0)
            {
                try
                {
                    string plain = Crypto.Decrypt(body);
                    shown = " " + plain;
                    fields = JsonNode.Parse(plain) as JsonObject;
                }
                catch (Exception)
                {
                    shown = " (body not in the client's cipher)";
                }
            }

            string name = action.StartsWith("master_data_") ? "master/" + action.Substring("master_data_".Length)
                : action == "trans_data" ? "master/trans"
                : action;
            string file = null;
            if (fields != null)
            {
                foreach (var field in fields)
                {
                    if (file == null && field.Value is JsonValue)
                        file = Find(name + "." + field.Key + "=" + field.Value.ToString() + ".json");
                }
            }
            if (file == null)
                file = Find(name + ".json");
            if (file == null)
            {
                context.Response.StatusCode = 404;
                return "404 no data file " + name + ".json" + shown;
            }

            string text = File.ReadAllText(file).Replace("{server}", BaseUrl);
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            text = Regex.Replace(text, @"\{now([+-][0-9]+)?\}", m => (now + (m.Groups[1].Success ? long.Parse(m.Groups[1].Value) : 0)).ToString());
            JsonNode node = JsonNode.Parse(text);
            if (node is JsonArray replies)
            {
                int turn;
                lock (gate)
                {
                    turns.TryGetValue(file, out turn);
                    turns[file] = turn + 1;
                }
                node = replies[Math.Min(turn, replies.Count - 1)].DeepClone();
            }
            JsonObject answer = node.AsObject();
            if (!answer.ContainsKey("status"))
                answer.Insert(0, "status", 200);
            if (!answer.ContainsKey("message"))
                answer.Insert(1, "message", string.Empty);

            reply = Reply(context.Response, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(Crypto.Encrypt(answer.ToJsonString(Output))));
            return "200 status " + answer["status"].ToJsonString() + " " + Path.GetFileName(file) + shown;
        }

        private string Static(HttpListenerContext context, string path, out byte[] reply)
        {
            reply = null;
            string file = Find(Path.Combine("static", path.TrimStart('/')));
            Match bundle = Regex.Match(path, @"^/(?:AssetBundle/[^/]+|contents/[^/]+/[^/]+)/(.+)$");
            if (context.Request.HttpMethod == "GET" && file == null && bundle.Success && !path.EndsWith(".txt.gz"))
            {
                // The asset host's placeholder bundle: a text naming the asset, which the engine
                // stand-in's AssetBundle turns into a blank asset of that name.
                reply = Reply(context.Response, "application/octet-stream", Encoding.UTF8.GetBytes(bundle.Groups[1].Value + "\n"));
                return "200 placeholder bundle";
            }
            if (context.Request.HttpMethod != "GET" || file == null)
            {
                context.Response.StatusCode = 404;
                return "404 no file static" + path;
            }
            reply = Reply(context.Response, "application/octet-stream", File.ReadAllBytes(file));
            return "200";
        }

        // The first data folder that holds the file; null when none does or the path leaves them.
        private string Find(string relative)
        {
            foreach (string dir in dirs)
            {
                string root = Path.GetFullPath(dir) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(Path.Combine(root, relative));
                if (full.StartsWith(root) && File.Exists(full))
                    return full;
            }
            return null;
        }

        // Sets the headers of a 200 answer; Handle sends its bytes once the request's line is printed.
        private static byte[] Reply(HttpListenerResponse response, string type, byte[] bytes)
        {
            response.StatusCode = 200;
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            return bytes;
        }
    }
}
