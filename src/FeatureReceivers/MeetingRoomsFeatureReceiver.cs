/*
 * Registers the reservation item event receiver on a site content type when the feature is
 * activated, and removes it on deactivation. Activation adds ItemUpdating and ItemAdding
 * definitions through a shared helper and pushes them down to derived content types. Deactivation
 * deletes every definition whose class is the receiver type and pushes that change down as well.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;

namespace Beltaza.MeetingRooms.FeatureReceivers
{
    public class MeetingRoomsFeatureReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The feature parent SPSite belongs to the feature framework, which disposes it.
            SPSite site = properties.Feature.Parent as SPSite;
            SPWeb web = site.RootWeb;
            // The content type is looked up by this fixed ID in the root web; deactivation uses
            // the same ID.
            SPContentType meetingRoomContentType = web.ContentTypes[new SPContentTypeId("0x01008C77DC3F22AC49e1B90019C6B1628375")];

            // Each activation adds new receiver definitions; deactivation removes them.
            AddItemEventReceiver(meetingRoomContentType, SPEventReceiverType.ItemUpdating,
                typeof(EventReceivers.MeetingRoomsItemEventReceiver));

            AddItemEventReceiver(meetingRoomContentType, SPEventReceiverType.ItemAdding,
                typeof(EventReceivers.MeetingRoomsItemEventReceiver));

            // Passing true pushes the change to content types derived from this one, including
            // list copies, so existing lists also get the receivers.
            meetingRoomContentType.Update(true);
        }
        private void AddItemEventReceiver(SPContentType contentType, SPEventReceiverType eventType, Type eventReceiverType)
        {
            SPEventReceiverDefinition definition = contentType.EventReceivers.Add();
            definition.Assembly = eventReceiverType.Assembly.FullName;
            definition.Class = eventReceiverType.FullName;
            // Yields names such as "Meeting Rooms ItemAdding Event".
            definition.Name = string.Format("Meeting Rooms {0} Event", eventType.ToString());
            definition.Type = eventType;
            definition.SequenceNumber = 1000;
            definition.Update();
        }
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            SPContentType meetingRoomContentType = (properties.Feature.Parent as SPSite).RootWeb.ContentTypes[new SPContentTypeId("0x01008C77DC3F22AC49e1B90019C6B1628375")];
            // Walks backwards because deleting a definition shifts the indices of later entries; a
            // forward loop would skip some of them.
            for (int i = meetingRoomContentType.EventReceivers.Count - 1; i >= 0; i--)
            {
                // Matches by class name only, so every definition of this receiver type is
                // removed, whatever its name or event type.
                if (meetingRoomContentType.EventReceivers[i].Class == typeof(EventReceivers.MeetingRoomsItemEventReceiver).FullName)
                    meetingRoomContentType.EventReceivers[i].Delete();
            }
            meetingRoomContentType.Update(true);
        }
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }
    }
}
