// Stand-in for the online encyclopedia's server: its query API for page extracts
// (/w/api.php?action=query&prop=extracts&format=json&titles=T[&exintro][&redirects]) answered on 127.0.0.1
// from a few pages held here as data, one language a subdomain. The game's requests reach it as an HTTP proxy
// (host side: WWW.Proxy = WikiServer.Start()); it answers from the path and query and forwards nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Stubs
{
    public static class WikiServer
    {
        sealed class Page
        {
            public int Id; public string Title; public string[] Intro; public (string Name, string[] Text)[] Sections;
        }

        // Pages by language (other languages hold none); the redirects map another spelling to a held title.
        static readonly Dictionary<string, Page[]> Pages = new()
        {
            ["en"] = new[]
            {
                new Page { Id = 101, Title = "Rome", Intro = new[] {
                        "<b>Rome</b> is the capital city of Italy, on the <a href=\"/wiki/Tiber\">Tiber</a>.",
                        "Its old town holds ruins, churches and squares from nearly three thousand years." },
                    Sections = new[] {
                        ("Early history", new[] { "Rome grew from a cluster of hill villages into the seat of an empire." }),
                        ("Geography", new[] { "The city lies about twenty kilometres inland from the sea." }) } },
                new Page { Id = 102, Title = "Lake Bracciano", Intro = new[] {
                        "<b>Lake Bracciano</b> is a volcanic lake north-west of Rome." },
                    Sections = new[] { ("Towns", new[] { "Bracciano, Anguillara and Trevignano stand on its shore." }) } },
            },
            ["it"] = new[]
            {
                new Page { Id = 201, Title = "Roma", Intro = new[] {
                        "<b>Roma</b> è la capitale d'Italia, sul <a href=\"/wiki/Tevere\">Tevere</a>.",
                        "Il centro storico conserva rovine, chiese e piazze di quasi tremila anni." },
                    Sections = new[] {
                        ("Storia", new[] { "Roma nacque da villaggi sui colli e divenne la sede di un impero." }),
                        ("Geografia", new[] { "La città sorge a circa venti chilometri dal mare." }) } },
                new Page { Id = 202, Title = "Lago di Bracciano", Intro = new[] {
                        "Il <b>lago di Bracciano</b> è un lago vulcanico a nord-ovest di Roma." },
                    Sections = new[] { ("Paesi", new[] { "Sulle sue rive sorgono Bracciano, Anguillara e Trevignano." }) } },
            },
        };
        static readonly Dictionary<string, Dictionary<string, string>> Redirects = new()
        {
            ["en"] = new() { ["Roma"] = "Rome", ["Bracciano"] = "Lake Bracciano" },
            ["it"] = new() { ["Rome"] = "Roma", ["Bracciano"] = "Lago di Bracciano" },
        };

        static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly object gate = new();
        static string address;

        /// <summary>Starts the server once; returns its proxy address, e.g. "http://127.0.0.1:40123".</summary>
        public static string Start()
        {
            lock (gate)
            {
                if (address != null) return address;
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                Task.Run(async () => { while (true) { var client = await listener.AcceptTcpClientAsync(); _ = Task.Run(() => Serve(client)); } });
                return address;
            }
        }

        static async Task Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = ((await reader.ReadLineAsync()) ?? "").Split(' ');
                string host = "", line;
                while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                int status = 400; string body = Error("badrequest", "Bad request");
                // Only a plain GET is answered. A CONNECT, which an HTTP client sends through a
                // proxy for an https address, gets the 400 reply, unlike the real site, which
                // serves its API over HTTPS.
                if (request.Length == 3 && request[0] == "GET"
                    && Uri.TryCreate(request[1].StartsWith("/") ? "http://" + host + request[1] : request[1], UriKind.Absolute, out Uri uri))
                    (status, body) = Answer(uri.Host.Split('.')[0], uri.AbsolutePath, uri.Query);
                byte[] content = Encoding.UTF8.GetBytes(body);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Error")
                    + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(head);
                await stream.WriteAsync(content);
            }
        }

        static (int, string) Answer(string locale, string path, string query)
        {
            if (path != "/w/api.php") return (404, Error("notfound", "No such path"));
            var args = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                args[Unescape(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
            if (args.GetValueOrDefault("action") != "query" || args.GetValueOrDefault("prop") != "extracts" || args.GetValueOrDefault("format") != "json")
                return (200, Error("badvalue", "Only action=query&prop=extracts&format=json is served"));

            // Titles are normalized as the real API does: underscores to spaces, first letter upper case.
            string title = (args.GetValueOrDefault("titles") ?? "").Replace('_', ' ').Trim();
            // The whole titles value is one title here, while the real API splits it on | into
            // several pages. The real API also lists each changed title under query.normalized,
            // which this answer never includes.
            if (title.Length > 0) title = char.ToUpperInvariant(title[0]) + title.Substring(1);
            var result = new Dictionary<string, object>();
            if (args.ContainsKey("redirects") && Redirects.TryGetValue(locale, out var spellings) && spellings.TryGetValue(title, out string target))
            {
                result["redirects"] = new[] { new { from = title, to = target } };
                title = target;
            }
            Page page = Pages.GetValueOrDefault(locale)?.FirstOrDefault(p => p.Title == title);
            var pages = new Dictionary<string, object>();
            if (page == null)
                pages["-1"] = new { ns = 0, title, missing = "" };
            else
                pages[page.Id.ToString()] = new { pageid = page.Id, ns = 0, title, extract = Extract(page, args.ContainsKey("exintro")) };
            result["pages"] = pages;
            return (200, JsonSerializer.Serialize(new { batchcomplete = "", query = result }, Json));
        }

        // The extract as HTML: paragraphs in <p>, each section under an <h2> heading; the intro only if asked.
        static string Extract(Page page, bool introOnly)
        {
            var html = new StringBuilder(string.Join("\n", page.Intro.Select(p => "<p>" + p + "</p>")));
            if (!introOnly)
                foreach (var (name, text) in page.Sections)
                    html.Append("\n\n<h2><span id=\"" + name.Replace(' ', '_') + "\">" + name + "</span></h2>\n")
                        .Append(string.Join("\n", text.Select(p => "<p>" + p + "</p>")));
            return html.ToString();
        }

        static string Error(string code, string info) => JsonSerializer.Serialize(new { error = new { code, info } }, Json);

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
