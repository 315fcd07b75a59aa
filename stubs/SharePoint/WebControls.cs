// Stand-in for SharePoint 2007's web controls (Microsoft.SharePoint.WebControls, .WebPartPages), which
// cannot run here: plain ASP.NET controls that do the same work in the pages of the example site.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid, Display, Edit, New }

    public class LayoutsPageBase : Page { }

    [Serializable]
    public class PickerEntity
    {
        private string key;

        public string Key { get { return key; } set { key = value; } }
    }

    /// <summary>A date text box (Controls[0], yyyy-MM-dd) with a calendar picker and an hour (HH:mm) box.</summary>
    public class DateTimeControl : CompositeControl
    {
        private readonly TextBox date = new TextBox();
        private readonly TextBox time = new TextBox();

        public event EventHandler DateChanged;

        public bool DateOnly { get; set; }
        public bool TimeOnly { get; set; }
        public bool AutoPostBack { get; set; }
        /// <summary>
        /// LocaleId is ignored here: dates always use yyyy-MM-dd and HH:mm, whereas SharePoint
        /// formats them for the given locale.
        /// </summary>
        public int LocaleId { get; set; }

        public DateTime SelectedDate
        {
            get
            {
                EnsureChildControls();
                DateTime day, hour;
                if (!DateTime.TryParseExact(date.Text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day)) day = DateTime.Today;
                DateTime.TryParseExact(time.Text, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out hour);
                return day.Date + hour.TimeOfDay;
            }
            set
            {
                EnsureChildControls();
                date.Text = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                time.Text = value.ToString("HH:mm", CultureInfo.InvariantCulture);
            }
        }

        protected override void CreateChildControls()
        {
            date.ID = "Date";
            time.ID = "Time";
            time.Attributes["placeholder"] = "HH:mm";
            date.TextChanged += Changed;
            time.TextChanged += Changed;
            Controls.Add(date);
            Controls.Add(time);
        }

        private void Changed(object sender, EventArgs e)
        {
            if (DateChanged != null) DateChanged(this, e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string postBack = AutoPostBack ? Page.ClientScript.GetPostBackEventReference(date, "") : "";
            if (TimeOnly) date.Style["display"] = "none";
            date.RenderControl(writer);
            if (!TimeOnly)
                writer.Write("<input type=\"date\" title=\"Calendar\" value=\"{0}\" onchange=\"document.getElementById('{1}').value=this.value;{2}\" />",
                    HttpUtility.HtmlAttributeEncode(date.Text), date.ClientID, HttpUtility.HtmlAttributeEncode(postBack));
            if (DateOnly) time.Style["display"] = "none";
            time.RenderControl(writer);
        }
    }

    /// <summary>Accounts typed separated by commas; each resolves to a PickerEntity keyed by its login name.</summary>
    public class PeopleEditor : CompositeControl
    {
        private readonly TextBox accounts = new TextBox();

        public string CommaSeparatedAccounts
        {
            get { EnsureChildControls(); return accounts.Text; }
            set { EnsureChildControls(); accounts.Text = value; }
        }

        /// <summary>
        /// No account is checked against a directory here. Every non-empty comma-separated name is
        /// accepted as it was typed, unlike SharePoint, which validates each one.
        /// </summary>
        public ArrayList ResolvedEntities
        {
            get
            {
                return new ArrayList(CommaSeparatedAccounts.Split(',').Select(a => a.Trim()).Where(a => a.Length > 0)
                    .Select(a => new PickerEntity { Key = a }).ToArray());
            }
        }

        protected override void CreateChildControls()
        {
            accounts.ID = "Accounts";
            Controls.Add(accounts);
        }
    }

    /// <summary>A titled section of a form page holding the controls declared inside it.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class InputFormSection : Control
    {
        public string Title
        {
            get { return (string)ViewState["Title"]; }
            set { ViewState["Title"] = value; }
        }

        public string Description
        {
            get { return (string)ViewState["Description"]; }
            set { ViewState["Description"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<fieldset><legend>{0}</legend><p>{1}</p>", HttpUtility.HtmlEncode(Title), HttpUtility.HtmlEncode(Description));
            RenderChildren(writer);
            writer.Write("</fieldset>");
        }
    }

    /// <summary>The editing control of one field of the context's list item.</summary>
    public class FormField : CompositeControl
    {
        private readonly TextBox box = new TextBox();

        public string FieldName { get; set; }

        /// <summary>The field's type in the context's list, e.g. "DateTime" or "Note"; null for Title.</summary>
        private string FieldType
        {
            get { return SPContext.Current.List.ContentType.Fields.Where(f => f.InternalName == FieldName).Select(f => f.TypeAsString).FirstOrDefault(); }
        }

        public object Value
        {
            get
            {
                EnsureChildControls();
                if (FieldType != "DateTime") return box.Text;
                DateTime value;
                return DateTime.TryParse(box.Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? (object)value : null;
            }
            set
            {
                EnsureChildControls();
                box.Text = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(value);
            }
        }

        protected override void CreateChildControls()
        {
            box.ID = "Value";
            box.ReadOnly = SPContext.Current.FormContext.FormMode == SPControlMode.Display;
            if (FieldType == "Note") box.TextMode = TextBoxMode.MultiLine;
            Controls.Add(box);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SPListItem item = SPContext.Current.Item;
            if (!Page.IsPostBack && item != null) Value = item[FieldName];
        }
    }

    public class CssRegistration : Control
    {
        public static void Register(string url)
        {
            Page page = (Page)HttpContext.Current.Handler;
            page.Header.Controls.Add(new LiteralControl("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" />"));
        }
    }

    public class ScriptLink : Control
    {
        /// <summary>Names are relative to /_layouts/.</summary>
        public static void Register(Page page, string name, bool localizable)
        {
            page.ClientScript.RegisterClientScriptInclude(typeof(ScriptLink), name, "/_layouts/" + name);
        }
    }

    /// <summary>Loads every control that the active features register under ControlId.</summary>
    public class DelegateControl : Control
    {
        public string ControlId { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (var control in SPContext.Current.Site.Features.Elements("Control")
                .Where(c => (string)c.Attribute("Id") == ControlId).OrderBy(c => (int?)c.Attribute("Sequence") ?? 0))
                Controls.Add(Page.LoadControl((string)control.Attribute("ControlSrc")));
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SPWebCategoryNameAttribute : Attribute
    {
        public SPWebCategoryNameAttribute(string category) { Category = category; }
        public string Category { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>Hosts the web parts declared inside it, rendering each part's child controls as the zone chrome would.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class WebPartZone : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (WebPart part in Controls.OfType<WebPart>())
            {
                writer.Write("<div class=\"ms-WPBody\">");
                foreach (Control child in part.Controls) child.RenderControl(writer);
                writer.Write("</div>");
            }
        }
    }
}
