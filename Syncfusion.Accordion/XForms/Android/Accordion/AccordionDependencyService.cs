/*
 * Scrolls the Android accordion to a Forms-level item. It finds the item's position in the Forms
 * accordion's Items and brings the native item at that same position into view, and does nothing
 * for null input or an item that is not found.
 */
#pragma warning disable 1591
namespace Syncfusion.XForms.Android.Accordion
{
    using System;
    using global::Android.Widget;
    using Syncfusion.XForms.Accordion;

    using Xamarin.Forms;
    using IAccordionDependencyService = Syncfusion.XForms.Accordion.IAccordionDependencyService;

    [System.Security.SecurityCritical]
    internal class AccordionDependencyService : Syncfusion.XForms.Accordion.IAccordionDependencyService
    {
        [System.Security.SecurityCritical]
        public void BringIntoView(object nativeAccordion, Syncfusion.XForms.Accordion.AccordionItem item)
        {
            if (nativeAccordion == null || item == null)
            {
                return;
            }

            var accordionControl = nativeAccordion as SfAccordion;
            if (accordionControl != null)
            {
                var items = accordionControl.FormsAccordion.Items;
                if (items != null && items.Count >= 0)
                {
                    // The Forms position is used as an index into the native Items, so both
                    // collections must hold their items in the same order.
                    int index = items.IndexOf(item);
                    if (index >= 0)
                    {
                        accordionControl.BringIntoView(accordionControl.Items[index]);
                    }
                }
            }
        }
    }
}
