// Stand-in for the game's high-score web server, not the real one: addscore.php, display.php and
// display_weekly.php as GameManager calls them, with the scores kept in memory. It answers proxied
// requests: start it with `dotnet run --project stubs/HighscoreServer -- PORT` and the game with
// http_proxy=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class HighscoreServer
{
    private const string secretKey = "YOUR_SECRET_KEY"; // the same as GameManager's secretKey
    private HttpListener listener = new HttpListener();
    private List<(string name, int score, string diff, DateTime time)> scores = new List<(string, int, string, DateTime)>();

    public static void Main(string[] args)
    {
        new HighscoreServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("high-score server listening; Ctrl+C stops it");
        Thread.Sleep(Timeout.Infinite);
    }

    public HighscoreServer(int port)
    {
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return; // stopped
            }
            var query = context.Request.QueryString;
            string diff = query["diff"], body = "";
            switch (context.Request.Url.AbsolutePath)
            {
                case "/addscore.php":
                    string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(query["name"] + query["score"] + secretKey)));
                    if (!hash.Equals(query["hash"], StringComparison.OrdinalIgnoreCase) || !int.TryParse(query["score"], out int score))
                    {
                        context.Response.StatusCode = 403;
                        body = "bad hash";
                        break;
                    }
                    scores.Add((query["name"], score, diff, DateTime.UtcNow));
                    break;
                case "/display.php":
                case "/display_weekly.php":
                    DateTime since = context.Request.Url.AbsolutePath == "/display.php" ? DateTime.MinValue : DateTime.UtcNow.AddDays(-7);
                    body = string.Concat(scores.Where(s => s.diff == diff && s.time >= since).OrderByDescending(s => s.score).Select(s => s.name + "\t" + s.score + "\n"));
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }
}
