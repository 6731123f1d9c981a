// Stand-in for the game's server: keeps vote counts per person id in memory, starting from
// votes.txt, and takes suggested characters. Listens on 127.0.0.1 only and prints each request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Server
{
    public class VoteServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly SortedDictionary<int, int[]> votes = new SortedDictionary<int, int[]>();

        /// <summary>
        /// Each suggestion's characterName, characterSource and isWaifu.
        /// </summary>
        public readonly List<string[]> suggestions = new List<string[]>();
        public TextWriter log = Console.Out;

        public VoteServer(int port, string dataFile)
        {
            foreach (string line in File.ReadAllLines(dataFile).Where(l => !l.StartsWith("#")))
            {
                int[] numbers = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                votes[numbers[0]] = new[] { numbers[1], numbers[2] };
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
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
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
                lock (votes)
                {
                    Handle(context);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
            log.WriteLine(request + (body.Length > 0 ? " " + body : ""));
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            string reply = "";
            int status = 200;
            if (request == "GET /statistics")
            {
                // Each row is followed by a comma, the last one too, as the game expects.
                reply = "[" + string.Concat(votes.Select(v => "{\"id\":" + v.Key + ",\"total_votes\":" + v.Value[0] + ",\"waifu_votes\":" + v.Value[1] + "},")) + "]\n";
            }
            else if (request == "POST /answer" && int.TryParse(form["id"], out int id))
            {
                if (!votes.ContainsKey(id))
                    votes[id] = new int[2];
                votes[id][0]++;
                if (form["isWaifued"] == "1")
                    votes[id][1]++;
            }
            else if (request == "POST /suggest")
            {
                suggestions.Add(new[] { form["characterName"], form["characterSource"], form["isWaifu"] });
                log.WriteLine("suggested: " + form["characterName"] + " from " + form["characterSource"] + (form["isWaifu"] == "1" ? " (waifu)" : " (husbando)"));
            }
            else
            {
                status = request.StartsWith("POST /answer") ? 400 : 404;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            VoteServer server = new VoteServer(port, Path.Combine(AppContext.BaseDirectory, "votes.txt"));
            server.Start();
            Console.WriteLine("Server stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
