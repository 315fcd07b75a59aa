using System;
using System.Collections.Generic;
using System.Linq;

namespace Beltaza.MeetingRooms.ExtensionMethods
{
    public static class ControlCollectionExtensions
    {
        /// <summary>
        /// Gets all controls of type T, starting from the control icollection of a website page.
        /// </summary>
        /// <typeparam name="T">Type of the controls to be captured.</typeparam>
        /// <param name="controls">The control collection.</param>
        /// <returns>All controls of the type of T.</returns>
        public static List<T> GetControlsOfType<T>(this System.Web.UI.ControlCollection controls)
        {
            List<T> returnControls = new List<T>();

            // Recurses depth-first, so matches come in page order, parents before their children.
            foreach (System.Web.UI.Control control in controls)
            {
                // grab the current control if We've found a match.
                if (control is T) returnControls.Add((T)(object)control);
                // recall this function if this control has child controls
                if (control.Controls.Count > 0)
                {
                    returnControls.AddRange(GetControlsOfType<T>(control.Controls));
                }
            }

            return returnControls;
        }
    }
}
