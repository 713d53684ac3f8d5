using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Tests
{
    /// <summary>
    /// A site folder served by the start script on a free port, and a browser that talks to it:
    /// it keeps the session cookie, follows redirects and posts forms back with their fields.
    /// </summary>
    public class Site : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Url;
        private readonly Process server;
        private readonly HttpClient client;

        protected Site(string command)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("bash", "-c \"" + command + " " + port + "\"");
            start.WorkingDirectory = Root;
            start.UseShellExecute = false;
            server = Process.Start(start);
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            client.Timeout = TimeSpan.FromSeconds(120);
            DateTime deadline = DateTime.Now.AddMinutes(2);
            while (!Answers())
            {
                if (server.HasExited || DateTime.Now > deadline)
                    throw new Exception("The site did not start: " + command);
                Thread.Sleep(200);
            }
        }

        private bool Answers()
        {
            try
            {
                // nginx answers 502 until the Mono server behind it is up.
                return Send("").StatusCode != HttpStatusCode.BadGateway;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Monitoring.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public HttpResponseMessage Send(string path, string referer = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Url + path);
            if (referer != null)
                request.Headers.Referrer = new Uri(referer);
            return client.SendAsync(request).Result;
        }

        public string Get(string path)
        {
            return client.GetAsync(Url + path).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Posts the page's form back as a browser does when its button is clicked: every field
        /// with its value, the given values in place of theirs.
        /// </summary>
        public string PostBack(string path, string page, string button, Dictionary<string, string> values)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input [^>]*>"))
            {
                string type = Attribute(input.Value, "type");
                if (type != "submit" && type != "image")
                    form[Attribute(input.Value, "name")] = Attribute(input.Value, "value") ?? "";
            }
            foreach (Match select in Regex.Matches(page, "<select name=\"([^\"]*)\"[^>]*>\\s*<option (selected=\"selected\" )?value=\"([^\"]*)\""))
                form[select.Groups[1].Value] = HttpUtility.HtmlDecode(select.Groups[3].Value);
            form[button] = "";
            foreach (KeyValuePair<string, string> value in values)
                form[value.Key] = value.Value;
            HttpResponseMessage response = client.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        public static string Attribute(string tag, string name)
        {
            Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        /// <summary>
        /// The cells' text of each row of the table with that id, below its header.
        /// </summary>
        public static List<string[]> Rows(string page, string tableId)
        {
            List<string[]> rows = new List<string[]>();
            Match table = Regex.Match(page, "<table[^>]* id=\"" + tableId + "\"[\\s\\S]*?</table>");
            foreach (Match row in Regex.Matches(table.Value, "<tr[^>]*>([\\s\\S]*?)</tr>"))
            {
                MatchCollection cells = Regex.Matches(row.Groups[1].Value, "<td[^>]*>([\\s\\S]*?)</td>");
                if (cells.Count == 0)
                    continue;
                string[] texts = new string[cells.Count];
                for (int i = 0; i < cells.Count; i++)
                    texts[i] = cells[i].Groups[1].Value.Trim();
                rows.Add(texts);
            }
            return rows;
        }

        public void Dispose()
        {
            // The start script stops its servers when it is ended.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(20000);
            client.Dispose();
        }
    }
}
