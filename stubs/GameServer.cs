// Stand-in for the game's backend server (it cannot be had here): an HttpListener on 127.0.0.1 serving
// the players of a JSON file: a player's record and owned cars for their bearer token, the username
// save, and the pictures that lie beside the file.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

public class GameServer
{
    private readonly HttpListener listener = new HttpListener();
    private readonly JArray players;
    private readonly string folder;
    public string BaseUrl { get; }

    public GameServer(string playersFile)
    {
        players = JArray.Parse(File.ReadAllText(playersFile));
        folder = Path.GetDirectoryName(Path.GetFullPath(playersFile));
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() => listener.Stop();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            var context = await listener.GetContextAsync();
            lock (players) Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        if (path[0] == "files")
        {
            string picture = Path.Combine(folder, Path.GetFileName(path[1]));
            if (File.Exists(picture)) Reply(context, 200, File.ReadAllBytes(picture));
            else Reply(context, 404, "{\"message\":\"Not found\"}");
            return;
        }
        var player = players.FirstOrDefault(p => request.Headers["Authorization"] == "Bearer " + p["token"]);
        if (player == null)
        {
            Reply(context, 401, "{\"message\":\"Unauthorized\"}");
            return;
        }
        var record = (JObject)player["record"];
        if (request.HttpMethod == "GET" && path[0] == "player")
        {
            var answer = (JObject)record.DeepClone();
            answer["img_url"] = BaseUrl + "/files/" + record["img_url"];
            Reply(context, 200, answer.ToString());
        }
        else if (request.HttpMethod == "GET" && path[0] == "cars")
        {
            Reply(context, 200, player["cars"].ToString());
        }
        else if (request.HttpMethod == "POST" && path[0] == "profile" && path.Length == 2 && path[1] == (string)record["_id"])
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            record["username"] = form["username"];
            Reply(context, 200, "{\"result\":\"success\"}");
        }
        else
        {
            Reply(context, 404, "{\"message\":\"Not found\"}");
        }
    }

    private static void Reply(HttpListenerContext context, int status, string json) => Reply(context, status, Encoding.UTF8.GetBytes(json));
    private static void Reply(HttpListenerContext context, int status, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
}
