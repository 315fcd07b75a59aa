/*
 * Drives the example site over HTTP as a signed-in user would. The constructor logs in through the
 * login form, and the one cookie container carries the session into every later request. Open and
 * Submit both go through Send, which records the final URL and HTML of each response. Submit
 * scrapes the current page's inputs and textareas, overlays the given values and the clicked
 * button, and posts them to the form's action. Name, Value and Link read only the last page
 * loaded, so they need an Open or Submit first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Beltaza.MeetingRooms.Tests
{
    /// <summary>A signed-in user of the example site (SITE_URL): opens pages and posts their forms back as a browser would.</summary>
    internal class Browser
    {
        private static readonly string site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        private readonly CookieContainer cookies = new CookieContainer();

        public Browser(string user)
        {
            Open("/_layouts/login.aspx");
            Submit("LogInButton", "Name", user, "Password", user);
        }

        public Uri Url { get; private set; }
        public string Html { get; private set; }

        public string Open(string url)
        {
            // Before the first response Url is null, so paths resolve against SITE_URL; after that
            // they resolve against the last page's URL. Hrefs copied from HTML carry &amp;, hence
            // the decode.
            return Send(new Uri(Url ?? new Uri(site), HttpUtility.HtmlDecode(url)), null);
        }

        /// <summary>The page's form with its current values, the given ones (name suffix, value) and the clicked button ("name" or "name.x" for an image).</summary>
        public string Submit(string button, params string[] values)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                // Submit and image inputs are left out so that only the clicked button is posted,
                // as a browser does.
                if (name != null && type != "submit" && type != "image") form[name] = Attribute(input.Value, "value") ?? "";
            }
            foreach (Match area in Regex.Matches(Html, "<textarea [^>]*name=\"([^\"]*)\"[^>]*>([^<]*)</textarea>"))
                form[area.Groups[1].Value] = HttpUtility.HtmlDecode(area.Groups[2].Value).TrimStart('\r', '\n');
            // values come in pairs of name suffix and value. For example, ("Title", "Room A") sets
            // form[Name("Title")] to "Room A"; an odd count throws.
            for (int i = 0; i < values.Length; i += 2) form[Name(values[i])] = values[i + 1];
            // "Go.x" posts Go's full name plus .x and .y set to "1". "__EVENTTARGET=Link" (14
            // characters before the name) imitates a __doPostBack link by naming that control as
            // the target.
            if (button.EndsWith(".x")) { string image = Name(button.Substring(0, button.Length - 2)); form[image + ".x"] = form[image + ".y"] = "1"; }
            else if (button.StartsWith("__EVENTTARGET=")) form["__EVENTTARGET"] = Name(button.Substring(14));
            else form[Name(button)] = "x";
            string action = HttpUtility.HtmlDecode(Attribute(Regex.Match(Html, "<form [^>]*>").Value, "action"));
            return Send(new Uri(Url, action), string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        /// <summary>The full name of the form field whose name ends with this suffix.</summary>
        public string Name(string suffix)
        {
            // ASP.NET joins naming containers with "$", so "Title" matches "ctl00$Main$Title" but
            // not "SubTitle". First throws when nothing matches.
            return Regex.Matches(Html, "name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value)
                .First(n => n == suffix || n.EndsWith("$" + suffix));
        }

        public string Value(string nameSuffix)
        {
            string name = Name(nameSuffix);
            return Attribute(Regex.Matches(Html, "<input [^>]*>").Cast<Match>().First(m => Attribute(m.Value, "name") == name).Value, "value");
        }

        public string Link(string text)
        {
            return Regex.Matches(Html, "<a [^>]*href=\"([^\"]*)\"[^>]*>([^<]*)</a>").Cast<Match>()
                .First(m => m.Groups[2].Value.Trim() == text).Groups[1].Value;
        }

        private static string Attribute(string tag, string name)
        {
            // Matches only double-quoted attributes preceded by whitespace.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private string Send(Uri url, string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // ResponseUri follows the redirects HttpWebRequest took, such as the one after
                // login. GetResponse throws WebException on an error status.
                Url = response.ResponseUri;
                return Html = reader.ReadToEnd();
            }
        }
    }
}
