/*
 * Shared helpers that resolve resource strings in a web's language and read a list's reservation
 * settings. The settings are stored as XML in the list's root folder properties.
 */
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using System.IO;

namespace Beltaza.MeetingRooms.Utility
{
    public class MeetingRoomsHelper
    {
        /// <summary>
        /// Builds a "$Resources:Beltaza.MeetingRooms,key;" expression and resolves it in the
        /// current request's web language, so it needs SPContext.Current.
        /// </summary>
        static public string GetLocalizedString(string resource)
        {
            return Microsoft.SharePoint.Utilities.SPUtility.GetLocalizedString
                (string.Format("$Resources:Beltaza.MeetingRooms,{0};", resource), "Beltaza.MeetingRooms", SPContext.Current.Web.Language);
        }
        /// <summary>
        /// Same lookup, but the language comes from the given web, for callers such as event
        /// receivers that already hold an SPWeb.
        /// </summary>
        static public string GetLocalizedString(string resource, SPWeb web)
        {
            return Microsoft.SharePoint.Utilities.SPUtility.GetLocalizedString
                (string.Format("$Resources:Beltaza.MeetingRooms,{0};", resource), "Beltaza.MeetingRooms", web.Language);
        }

        public static Model.SettingsModel GetMeetingRoomSettingsFromList(SPList currentList)
        {
            // Returns null when the property is missing or its value is null.
            if (currentList.RootFolder.Properties.ContainsKey("MeetingRoomProperties") && currentList.RootFolder.Properties["MeetingRoomProperties"] != null) {
                Model.SettingsModel settingsModel = null;
                using (StringReader sr = new StringReader(currentList.RootFolder.Properties["MeetingRoomProperties"].ToString()))
                {
                    using (System.Xml.XmlTextReader xtr = new System.Xml.XmlTextReader(sr))
                    {
                        // With Prohibit, a DOCTYPE in the stored XML raises an error instead of
                        // being processed, and no resolver is set for external references.
                        xtr.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                        xtr.XmlResolver = null;
                        System.Runtime.Serialization.DataContractSerializer settingsSerializer = new System.Runtime.Serialization.DataContractSerializer(typeof(Model.SettingsModel));
                        // The as cast gives null if the XML deserializes to a different type.
                        settingsModel = settingsSerializer.ReadObject(xtr) as Model.SettingsModel;
                    }
                }
                return settingsModel;
            }
            else return null;
        }
    }
}
