// Stand-in for SharePoint 2007's site object model (Microsoft.SharePoint), which cannot run here:
// an in-memory site with its root web, users, provisioned fields, content types, list templates
// and lists, and the activation of features from the hive's CAML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    /// <summary>An in-memory site collection; outside a web request its current user is the one it was opened for.</summary>
    public class SPSite : IDisposable
    {
        public SPSite(string url, string userLogin = null)
        {
            Url = url.TrimEnd('/');
            UserLogin = userLogin;
            rootWeb = new SPWeb(this);
            Features = new SPFeatureCollection(this);
        }

        public string Url { get; private set; }
        public string UserLogin { get; private set; }
        private readonly SPWeb rootWeb;
        private bool disposed;
        public SPWeb RootWeb
        {
            get { if (disposed) throw new ObjectDisposedException("SPSite"); return rootWeb; }
        }
        public SPFeatureCollection Features { get; private set; }

        public string MakeFullUrl(string serverRelativeUrl)
        {
            return Url + serverRelativeUrl;
        }

        // A disposed site is closed: its root web can no longer be reached through it.
        public void Dispose() { disposed = true; }
    }

    public class SPUser
    {
        public string LoginName { get; internal set; }
    }

    public class SPWeb : IDisposable
    {
        internal readonly Dictionary<Guid, SPField> Fields = new Dictionary<Guid, SPField>();

        internal SPWeb(SPSite site)
        {
            Site = site;
            Lists = new SPListCollection(this);
            ContentTypes = new SPContentTypeCollection();
            ListTemplates = new List<SPListTemplate>();
            WebAdministrators = new List<string>();
        }

        public SPSite Site { get; private set; }
        /// <summary>
        /// Always 1033 (US English) in this stub, while SharePoint returns the web's own language.
        /// Locale and localized strings built from it follow this fixed value.
        /// </summary>
        public uint Language { get { return 1033; } }
        public CultureInfo Locale { get { return new CultureInfo((int)Language); } }
        /// <summary>
        /// Always "/" here: only a root web exists in this stub.
        /// </summary>
        public string ServerRelativeUrl { get { return "/"; } }
        public SPListCollection Lists { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public List<SPListTemplate> ListTemplates { get; private set; }
        /// <summary>Login names of the users who may manage this web.</summary>
        public List<string> WebAdministrators { get; private set; }

        public SPUser CurrentUser
        {
            get
            {
                HttpContext http = HttpContext.Current;
                string login = http != null && http.User != null && http.User.Identity.IsAuthenticated ? http.User.Identity.Name : Site.UserLogin;
                return login == null ? null : new SPUser { LoginName = login };
            }
        }

        public bool UserIsWebAdmin
        {
            get { return CurrentUser != null && WebAdministrators.Contains(CurrentUser.LoginName); }
        }

        /// <summary>
        /// Does nothing in this stub, unlike SharePoint, where disposing releases the web's
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public class SPField
    {
        public Guid Id { get; internal set; }
        public string InternalName { get; internal set; }
        public string TypeAsString { get; internal set; }
    }

    public class SPListTemplate
    {
        public string Name { get; internal set; }
        public Guid FeatureId { get; internal set; }
        internal SPContentType ContentType;
    }

    public class SPFeature
    {
        public Guid Id { get; internal set; }
        public object Parent { get; internal set; }
        internal XElement[] Elements;
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; internal set; }
    }

    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);
        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);
        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);
        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }

    /// <summary>The features active on a site; adding one provisions its CAML and runs its receiver.</summary>
    public class SPFeatureCollection : List<SPFeature>
    {
        private static readonly XNamespace ns = "http://schemas.microsoft.com/sharepoint/";
        private readonly SPSite site;

        internal SPFeatureCollection(SPSite site) { this.site = site; }

        /// <summary>
        /// SharePoint refuses a feature that is already active on the site. This stub provisions it
        /// again and adds a second entry, so its Elements appear twice.
        /// </summary>
        public SPFeature Add(Guid featureId)
        {
            foreach (string folder in Directory.GetDirectories(SPUtility.GetGenericSetupPath("TEMPLATE/FEATURES")))
            {
                string path = Path.Combine(folder, "feature.xml");
                if (!File.Exists(path)) continue;
                XElement feature = XElement.Load(path);
                if (new Guid((string)feature.Attribute("Id")) == featureId) return Activate(featureId, folder, feature);
            }
            throw new SPException("Feature '" + featureId + "' is not installed.");
        }

        private SPFeature Activate(Guid featureId, string folder, XElement feature)
        {
            SPWeb web = site.RootWeb;
            List<XElement> elements = new List<XElement>();
            foreach (XElement manifest in feature.Descendants(ns + "ElementManifest"))
                elements.AddRange(XElement.Load(Path.Combine(folder, (string)manifest.Attribute("Location"))).Elements());

            foreach (XElement field in elements.Where(e => e.Name == ns + "Field"))
            {
                Guid id = new Guid((string)field.Attribute("ID"));
                web.Fields[id] = new SPField { Id = id, InternalName = (string)field.Attribute("Name"), TypeAsString = (string)field.Attribute("Type") };
            }
            foreach (XElement ct in elements.Where(e => e.Name == ns + "ContentType"))
            {
                SPContentType contentType = new SPContentType(new SPContentTypeId((string)ct.Attribute("ID")));
                foreach (XElement fieldRef in ct.Descendants(ns + "FieldRef"))
                    contentType.Fields.Add(web.Fields[new Guid((string)fieldRef.Attribute("ID"))]);
                web.ContentTypes.Add(contentType);
            }
            foreach (XElement template in elements.Where(e => e.Name == ns + "ListTemplate"))
            {
                string name = (string)template.Attribute("Name");
                XElement ctRef = XElement.Load(Path.Combine(folder, name, "schema.xml")).Descendants(ns + "ContentTypeRef").First();
                web.ListTemplates.Add(new SPListTemplate { Name = name, FeatureId = featureId, ContentType = web.ContentTypes[new SPContentTypeId((string)ctRef.Attribute("ID"))] });
            }

            SPFeature activated = new SPFeature { Id = featureId, Parent = site, Elements = elements.ToArray() };
            Add(activated);
            string receiverClass = (string)feature.Attribute("ReceiverClass");
            if (receiverClass != null)
            {
                SPFeatureReceiver receiver = (SPFeatureReceiver)Activator.CreateInstance(Type.GetType(receiverClass + ", " + (string)feature.Attribute("ReceiverAssembly"), true));
                receiver.FeatureActivated(new SPFeatureReceiverProperties { Feature = activated });
            }
            return activated;
        }

        /// <summary>The elements of the active features with this name, e.g. "CustomAction" or "Control".</summary>
        public IEnumerable<XElement> Elements(string name)
        {
            return this.SelectMany(f => f.Elements).Where(e => e.Name == ns + name);
        }
    }
}
