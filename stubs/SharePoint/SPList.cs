// Stand-in for SharePoint 2007's lists, content types and item event receivers (Microsoft.SharePoint):
// lists and items kept in memory; saving an item runs the receivers its list's content type carries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPListCollection
    {
        private readonly List<SPList> lists = new List<SPList>();
        private readonly SPWeb web;

        internal SPListCollection(SPWeb web) { this.web = web; }

        public SPList this[string title]
        {
            get { return lists.FirstOrDefault(l => l.Title == title) ?? throw new ArgumentException("List '" + title + "' does not exist."); }
        }

        public SPList this[Guid id]
        {
            get { return lists.FirstOrDefault(l => l.ID == id) ?? throw new SPException("List does not exist."); }
        }

        /// <summary>Creates a list from a template; its content type is a child of the template's.</summary>
        public Guid Add(string title, string description, SPListTemplate template)
        {
            SPList list = new SPList(web, title, description, template);
            lists.Add(list);
            return list.ID;
        }
    }

    public class SPList
    {
        internal readonly List<SPListItem> Stored = new List<SPListItem>();
        internal readonly SPContentType ContentType;
        private int lastId;

        internal SPList(SPWeb web, string title, string description, SPListTemplate template)
        {
            ParentWeb = web;
            ID = Guid.NewGuid();
            Title = title;
            Description = description;
            TemplateFeatureId = template.FeatureId;
            ContentType = template.ContentType.CreateChild();
            RootFolder = new SPFolder();
        }

        public SPWeb ParentWeb { get; private set; }
        public Guid ID { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Guid TemplateFeatureId { get; private set; }
        public SPFolder RootFolder { get; private set; }
        public string DefaultViewUrl { get { return "/Lists/" + Title + "/AllItems.aspx"; } }
        public SPListItemCollection Items { get { return new SPListItemCollection(this); } }

        internal int NextId() { return ++lastId; }
    }

    public class SPFolder
    {
        private readonly Hashtable properties = new Hashtable();

        public Hashtable Properties { get { return properties; } }

        // The property bag is the stored one already.
        public void Update() { }
    }

    /// <summary>The list's stored items, each handed out as a copy that Update stores back.</summary>
    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly SPList list;

        internal SPListItemCollection(SPList list) { this.list = list; }

        public SPListItem Add() { return new SPListItem(list, 0, new Hashtable()); }

        public SPListItem GetItemById(int id)
        {
            SPListItem stored = list.Stored.FirstOrDefault(i => i.ID == id) ?? throw new ArgumentException("Item does not exist.");
            return new SPListItem(list, id, new Hashtable(stored.Values));
        }

        public IEnumerator<SPListItem> GetEnumerator()
        {
            return list.Stored.Select(i => new SPListItem(list, i.ID, new Hashtable(i.Values))).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPListItem
    {
        internal readonly Hashtable Values;

        internal SPListItem(SPList list, int id, Hashtable values)
        {
            ParentList = list;
            ID = id;
            Values = values;
        }

        public SPList ParentList { get; private set; }
        public int ID { get; private set; }
        public string Title { get { return (string)this["Title"]; } }

        public object this[string internalName]
        {
            get { return Values[internalName]; }
            set { Values[internalName] = value; }
        }

        public object this[Guid fieldId]
        {
            get { return this[ParentList.ParentWeb.Fields[fieldId].InternalName]; }
            set { this[ParentList.ParentWeb.Fields[fieldId].InternalName] = value; }
        }

        /// <summary>Runs ItemAdding (new item) or ItemUpdating, then stores the item unless a receiver cancelled.</summary>
        public void Update()
        {
            SPEventReceiverType type = ID == 0 ? SPEventReceiverType.ItemAdding : SPEventReceiverType.ItemUpdating;
            SPItemEventProperties properties = new SPItemEventProperties(ParentList.ParentWeb, ParentList.ID, ID);
            foreach (DictionaryEntry value in Values)
                properties.AfterProperties[value.Key] = value.Value is DateTime ? ((DateTime)value.Value).ToString("yyyy-MM-ddTHH:mm:ss") : value.Value;

            // Only ItemAdding and ItemUpdating receivers run in this stub. The stub checks Cancel
            // after each receiver, so a cancelling receiver stops the rest and the item is not
            // stored.
            foreach (SPEventReceiverDefinition definition in ParentList.ContentType.EventReceivers.Where(d => d.Type == type).OrderBy(d => d.SequenceNumber))
            {
                SPItemEventReceiver receiver = (SPItemEventReceiver)Activator.CreateInstance(Type.GetType(definition.Class + ", " + definition.Assembly, true));
                if (type == SPEventReceiverType.ItemAdding) receiver.ItemAdding(properties); else receiver.ItemUpdating(properties);
                if (properties.Cancel) throw new SPException(properties.ErrorMessage);
            }

            if (ID == 0) ID = ParentList.NextId();
            ParentList.Stored.RemoveAll(i => i.ID == ID);
            ParentList.Stored.Add(new SPListItem(ParentList, ID, new Hashtable(Values)));
        }
    }

    public struct SPContentTypeId
    {
        private readonly string id;

        public SPContentTypeId(string id) { this.id = id.ToUpperInvariant(); }

        public override string ToString() { return id; }
    }

    public class SPContentType
    {
        private readonly List<SPContentType> children = new List<SPContentType>();

        internal SPContentType(SPContentTypeId id)
        {
            Id = id;
            Fields = new List<SPField>();
            EventReceivers = new SPEventReceiverDefinitionCollection();
        }

        public SPContentTypeId Id { get; private set; }
        public List<SPField> Fields { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }

        internal SPContentType CreateChild()
        {
            SPContentType child = new SPContentType(Id);
            child.Fields.AddRange(Fields);
            child.EventReceivers.AddRange(EventReceivers);
            children.Add(child);
            return child;
        }

        /// <summary>With updateChildren, the lists' copies of this content type get its receivers.</summary>
        public void Update(bool updateChildren)
        {
            // Here only event receivers are pushed to the list copies, and a call without
            // updateChildren does nothing at all. SharePoint's Update also saves the content type
            // itself and, with updateChildren, pushes field changes too.
            if (!updateChildren) return;
            foreach (SPContentType child in children)
            {
                child.EventReceivers.Clear();
                child.EventReceivers.AddRange(EventReceivers);
            }
        }
    }

    public class SPContentTypeCollection : List<SPContentType>
    {
        public SPContentType this[SPContentTypeId id]
        {
            get { return this.FirstOrDefault(c => c.Id.ToString() == id.ToString()); }
        }
    }

    public enum SPEventReceiverType { ItemAdding = 1, ItemUpdating = 2 }

    public class SPEventReceiverDefinitionCollection : List<SPEventReceiverDefinition>
    {
        /// <summary>A new definition, registered when its Update is called.</summary>
        public SPEventReceiverDefinition Add()
        {
            return new SPEventReceiverDefinition(this);
        }
    }

    public class SPEventReceiverDefinition
    {
        private readonly SPEventReceiverDefinitionCollection owner;

        internal SPEventReceiverDefinition(SPEventReceiverDefinitionCollection owner) { this.owner = owner; }

        public string Assembly { get; set; }
        public string Class { get; set; }
        public string Name { get; set; }
        public SPEventReceiverType Type { get; set; }
        public int SequenceNumber { get; set; }

        public void Update()
        {
            if (!owner.Contains(this)) owner.Add(this);
        }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class SPItemEventProperties
    {
        private readonly SPWeb web;

        internal SPItemEventProperties(SPWeb web, Guid listId, int listItemId)
        {
            this.web = web;
            ListId = listId;
            ListItemId = listItemId;
            AfterProperties = new Hashtable();
        }

        public Guid ListId { get; private set; }
        public int ListItemId { get; private set; }
        /// <summary>The saved values by internal field name; dates as ISO 8601 strings.</summary>
        public Hashtable AfterProperties { get; private set; }
        public bool Cancel { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Returns the list's own web instead of a newly opened one as SharePoint does. Since this
        /// stub's SPWeb.Dispose does nothing, a receiver that disposes it loses nothing.
        /// </summary>
        public SPWeb OpenWeb() { return web; }
    }

    public class SPItemEventReceiver
    {
        public virtual void ItemAdding(SPItemEventProperties properties) { }
        public virtual void ItemUpdating(SPItemEventProperties properties) { }
    }
}
