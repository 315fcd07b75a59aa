// Stand-in for SharePoint 2007's context and utilities (Microsoft.SharePoint, .Utilities), which cannot
// run here. The hive root (SharePoint's "12" folder) is the SHAREPOINT_HIVE environment setting.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public class SPFormContext
    {
        public SPControlMode FormMode { get; set; }
    }

    /// <summary>The request's site, web and, on list pages, the list, item and form mode.</summary>
    public class SPContext
    {
        /// <summary>The site the web application serves; set by the host at start-up.</summary>
        public static SPSite WebApplicationSite { get; set; }

        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null || WebApplicationSite == null) return null;
                SPContext context = http.Items[typeof(SPContext)] as SPContext;
                if (context == null) http.Items[typeof(SPContext)] = context = new SPContext();
                return context;
            }
        }

        private SPContext() { FormContext = new SPFormContext(); }

        public SPSite Site { get { return WebApplicationSite; } }
        public SPWeb Web { get { return Site.RootWeb; } }
        public SPList List { get; set; }
        public SPListItem Item { get; set; }
        public SPFormContext FormContext { get; private set; }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags { Default = 0, UseSource = 1, Trusted = 8 }

    public static class SPHttpUtility
    {
        public static string UrlKeyValueEncode(string keyOrValueToEncode)
        {
            return HttpUtility.UrlEncode(keyOrValueToEncode);
        }
    }

    public static class SPUtility
    {
        public static string GetGenericSetupPath(string subPath)
        {
            string hive = Environment.GetEnvironmentVariable("SHAREPOINT_HIVE") ?? throw new InvalidOperationException("SHAREPOINT_HIVE is not set.");
            return Path.Combine(hive, subPath);
        }

        /// <summary>Resolves "$Resources:File,Key;" (or "$Resources:Key;" in the default file) from the hive's Resources folder.</summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            if (source == null || !source.StartsWith("$Resources:")) return source;
            string[] parts = source.Substring("$Resources:".Length).TrimEnd(';').Split(',');
            string file = parts.Length > 1 ? parts[0] : defaultResourceFile;
            string key = parts[parts.Length - 1];
            XElement data = XElement.Load(GetGenericSetupPath(Path.Combine("Resources", file + ".resx")))
                .Elements("data").FirstOrDefault(d => (string)d.Attribute("name") == key);
            return data == null ? source : (string)data.Element("value");
        }

        public static DateTime CreateDateTimeFromISO8601DateTimeString(string strDateTime)
        {
            return DateTime.Parse(strDateTime, CultureInfo.InvariantCulture);
        }

        /// <summary>Relative URLs are under /_layouts/; with UseSource the request's Source wins.</summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            string source = context.Request.QueryString["Source"];
            if ((flags & SPRedirectFlags.UseSource) != 0 && !string.IsNullOrEmpty(source)) url = source;
            else if (!url.StartsWith("/") && !url.Contains("://")) url = "/_layouts/" + url;
            context.Response.Redirect(url, true);
            return true;
        }
    }
}
