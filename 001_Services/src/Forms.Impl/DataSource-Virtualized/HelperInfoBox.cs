/*
 * Keeps a process-wide list of registered add-ons: RegisterAddOn wraps each add-on that has a
 * non-empty ID in an AddOnEntry, records whether it is an add-on, and appends it.
 */
using System;
using System.Collections.Generic;
using RemoteDesktopManager.AddOn;

namespace App
{
    public static class AddOnRegistry
    {       
        static readonly List<AddOnEntry> m_lWidgetTabPages = new List<AddOnEntry>();
        public static void Initialize()
        {
        }

        public static void RegisterAddOn(IApplicationToolAddOn widgetToolAddon, bool isAddOn)
        {
            // A null add-on or an empty ID is dropped silently, and duplicates are not checked.
            if (widgetToolAddon == null || widgetToolAddon.AddOnID == Guid.Empty)
                return;

            AddOnEntry toolWidgetPage = new AddOnEntry(widgetToolAddon);
            toolWidgetPage.IsAddOn = isAddOn;
            m_lWidgetTabPages.Add(toolWidgetPage);
        }
    }
}
