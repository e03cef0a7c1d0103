/*
 * Renders the shared accordion as a native SfAccordion and keeps the two in step. OnElementChanged
 * builds the native control, copies its layout and animation settings, converts every shared item
 * into a native AccordionItem and listens to the shared Items collection. Collection events then
 * add, remove, insert, clear or move native items at the same indices. Each shared item's
 * PropertyChanged is routed by its index to the matching native item, so both lists must stay in
 * the same order.
 */
using System;
using Android.Content;
using Syncfusion.XForms.Android.Accordion;
using Syncfusion.Platform.Mapping;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Security;

namespace Syncfusion.XForms.Android.Accordion
{
    [Preserve(AllMembers = true)]
    internal class AccordionRenderer : ViewRenderer<XForms.Accordion.SfAccordion, SfAccordion>
    {
        /// <summary>
        /// The shared Items collection whose changes this renderer follows.
        /// </summary>
        private ObservableCollection<XForms.Accordion.AccordionItem> items;

        /// <summary>
        /// Instance of AccordionRenderer.
        /// </summary>
        /// <param name="context">Represents the <see cref="global::Android.Content.Context"/> instance.</param>
        [SecurityCritical]
        public AccordionRenderer(Context context)
            : base(context)
        {
        }

        [SecurityCritical]
        internal SfAccordion GetNativeAccordion(XForms.Accordion.SfAccordion formsAccordion)
        {
            // Each call creates a new native control linked back to the given shared accordion.
            return new SfAccordion(Context) { FormsAccordion = formsAccordion };
        }

        #region Override protected methods

        /// <Summary>
        /// Handles the OnElementChanged for Accordion.
        /// </Summary> 
        /// <param name="e">Represents the native accordion.</param>
        [SecuritySafeCritical]
        protected override void OnElementChanged(ElementChangedEventArgs<XForms.Accordion.SfAccordion> e)
        {
            base.OnElementChanged(e);
            // Detaches from the old element's collection so a replaced element no longer drives
            // this renderer.
            if (e.OldElement != null && e.OldElement.Items!=null)
            {
                e.OldElement.Items.CollectionChanged -= this.AccordionItems_CollectionChanged;
            }
            if (e.NewElement != null)
            {
                SfAccordion accordion = this.GetNativeAccordion(e.NewElement);
                // This must come before item conversion, because
                // ConvertFormsToNativeAccordionItems returns an empty collection while Control is
                // null.
                this.SetNativeControl(accordion);
                // Settings are copied once here; later changes arrive through
                // OnElementPropertyChanged and MapAccordionProperties.
                accordion.ItemSpacing = this.Element.ItemSpacing;
                accordion.ExpandMode = this.Element.ExpandMode;
                accordion.AnimationDuration = this.Element.AnimationDuration;
                accordion.AnimationEasing = this.Element.AnimationEasing;
                accordion.AutoScrollPosition = this.Element.AutoScrollPosition;
                accordion.ExpandDirection = this.Element.ExpandDirection;
                accordion.HeaderIconPosition = this.Element.HeaderIconPosition;
                // The shared control keeps a reference to its native counterpart.
                this.Element.NativeObject = accordion;
                // Conversion also subscribes to each shared item's PropertyChanged.
                accordion.Items = this.ConvertFormsToNativeAccordionItems(this.Element.Items);
                // Subscribed after conversion, so the initial items are not added a second time by
                // collection events.
                e.NewElement.Items.CollectionChanged += this.AccordionItems_CollectionChanged;
                this.items = e.NewElement.Items;
            }
        }

        /// <Summary>
        /// Handles the OnsetProperty changed for Accordion.
        /// </Summary> 
        /// <param name="sender">Represents the sender.</param>
        /// <param name="e">Represents the e.</param>
        [SecuritySafeCritical]
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Property events can arrive before the native control exists or after the element is
            // gone; both cases are ignored.
            if (this.Element == null || this.Control == null)
            {
                return;
            }

            this.MapAccordionProperties(e.PropertyName);
        }

        /// <Summary>
        /// Handles the disposing operation for Accordion.
        /// </Summary> 
        /// <param name="disposing">Represents the isdisposing.</param>
        [SuppressMessage("Microsoft.Security", "CA2134:MethodsMustOverrideWithConsistentTransparencyFxCopRule")]
        [SecurityCritical]
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose detaches the handlers; the finalizer path goes straight to
            // the base.
            if (!disposing)
            {
                base.Dispose(disposing);
                return;
            }

            // Unsubscribes through the INotifyCollectionChanged interface; skipped when the
            // element or its Items is null.
            if (this.Element != null && this.Element.Items != null)
            {
                ((INotifyCollectionChanged)this.Element.Items).CollectionChanged -= this.AccordionItems_CollectionChanged;
            }

            // The shared items stop forwarding their changes to the released native items.
            if (this.Control != null)
            {
                foreach (var accitem in this.Control.Items)
                {
                    accitem.FormsAccordionItem.PropertyChanged -= this.AccordionItem_PropertyChanged;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <Summary>
        /// Handles the CollectionChanged for AccordionItem.
        /// </Summary> 
        /// <param name="sender">Represents the sender.</param>
        /// <param name="e">Represents the e.</param>
        [SecuritySafeCritical]
        private void AccordionItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events that arrive before the control exists or after teardown are dropped.
            if (this.Control == null || this.Element == null)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is read from the event, so each Add event yields a
                    // single native item.
                    var item = e.NewItems[0] as XForms.Accordion.AccordionItem;

                    item.PropertyChanged += this.AccordionItem_PropertyChanged;

                    // The native item is created against the current native control and filled
                    // from the shared item before it is inserted.
                    var itemsToAdd = new Syncfusion.XForms.Android.Accordion.AccordionItem(this.Control);
                    itemsToAdd.FormsAccordionItem = item;
                    this.UpdateNativeAccordionItemProperties(itemsToAdd, item);

                    // Example: if the shared list holds four items after the add, index 3 appends
                    // to the native list, while index 1 inserts at position 1.
                    if (e.NewStartingIndex == this.Element.Items.Count - 1)
                    {
                        this.Control.Items.Add(itemsToAdd);
                    }
                    else
                    {
                        this.Control.Items.Insert(e.NewStartingIndex, itemsToAdd);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    ((XForms.Accordion.AccordionItem)e.OldItems[0]).PropertyChanged -= this.AccordionItem_PropertyChanged;
                    // Removes the native item at the same index the shared item left.
                    this.Control.Items.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // The outgoing shared item stops forwarding property changes; the incoming one
                    // is built as a new native item and takes the old one's place at NewStartingIndex.
                    var oldItem = e.OldItems[0] as XForms.Accordion.AccordionItem;

                    if (oldItem != null)
                    {
                        oldItem.PropertyChanged -= this.AccordionItem_PropertyChanged;
                    }

                    var newItem = e.NewItems[0] as XForms.Accordion.AccordionItem;

                    if (newItem != null)
                    {
                        newItem.PropertyChanged += this.AccordionItem_PropertyChanged;
                        var itemsToAdds = new Syncfusion.XForms.Android.Accordion.AccordionItem(this.Control);
                        itemsToAdds.FormsAccordionItem = newItem;
                        this.UpdateNativeAccordionItemProperties(itemsToAdds, newItem);
                        this.Control.Items[e.NewStartingIndex] = itemsToAdds;
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Clear raises Reset after the shared items are gone, so handlers are removed
                    // from the shared items the native items still hold, and then every native
                    // item is cleared.
                    foreach (var accitem in this.Control.Items)
                    {
                        accitem.FormsAccordionItem.PropertyChanged -= this.AccordionItem_PropertyChanged;
                    }

                    this.Control.Items.Clear();
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Reorders the native list to match the move in the shared list.
                    this.Control.Items.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
            }
        }

        /// <Summary>
        /// Handles the PropertyChanged for AccordionItem.
        /// </Summary> 
        /// <param name="sender">Represents the sender.</param>
        /// <param name="e">Represents the e.</param>
        [SecuritySafeCritical]
        private void AccordionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            XForms.Accordion.AccordionItem item = sender as XForms.Accordion.AccordionItem;
            // The shared item's position in Element.Items is used directly as the native index,
            // which relies on both lists keeping the same order.
            int index = this.Element.Items.IndexOf(item);
            // Skipped when the native list is null.
            if (this.Control.Items != null)
            {
                this.UpdateNativeAccordionItemProperty(e.PropertyName, item, this.Control.Items[index]);
            }
        }

        /// <Summary>
        /// Handles the Mapping of Accordion properties.
        /// </Summary> 
        /// <param name="propertyName">Represents the PropertyName.</param>
        private void MapAccordionProperties(string propertyName)
        {
            // A new Items collection is rebuilt into new native items; every other known name
            // copies one value, and unknown names do nothing.
            if (propertyName == "Items")
            {
                // The old shared items stop forwarding their changes before the new ones are
                // converted.
                foreach (var accitem in this.Control.Items)
                {
                    accitem.FormsAccordionItem.PropertyChanged -= this.AccordionItem_PropertyChanged;
                }

                this.Control.Items = this.ConvertFormsToNativeAccordionItems(this.Element.Items);
                // The collection handler moves from the old collection to the new one.
                this.items.CollectionChanged -= this.AccordionItems_CollectionChanged;
                this.items = this.Element.Items;
                this.items.CollectionChanged += this.AccordionItems_CollectionChanged;
            }
            else if (propertyName == "ItemSpacing")
            {
                this.Control.ItemSpacing = this.Element.ItemSpacing;
            }
            else if (propertyName == "ExpandMode")
            {
                this.Control.ExpandMode = this.Element.ExpandMode;
            }
            else if (propertyName == "AnimationDuration")
            {
                this.Control.AnimationDuration = this.Element.AnimationDuration;
            }
            else if (propertyName == "AnimationEasing")
            {
                this.Control.AnimationEasing = this.Element.AnimationEasing;
            }
            else if (propertyName == "AutoScrollPosition")
            {
                this.Control.AutoScrollPosition = this.Element.AutoScrollPosition;
            }
            else if (propertyName == "ExpandDirection")
            {
                this.Control.ExpandDirection = this.Element.ExpandDirection;
            }
            else if (propertyName == "HeaderIconPosition")
            {
                this.Control.HeaderIconPosition = this.Element.HeaderIconPosition;
            }
        }

        /// <Summary>
        /// Converts the forms accordingitems to native accordingitems.
        /// </Summary> 
        /// <param name="accordionItems">Represents the AccordionItems.</param>
        private ObservableCollection<Syncfusion.XForms.Android.Accordion.AccordionItem> ConvertFormsToNativeAccordionItems(ObservableCollection<XForms.Accordion.AccordionItem> accordionItems)
        {
            ObservableCollection<Syncfusion.XForms.Android.Accordion.AccordionItem> nativeItems =
                new ObservableCollection<Syncfusion.XForms.Android.Accordion.AccordionItem>();
            // Returns an empty collection when the source, Control or Element is null.
            if (accordionItems != null && this.Control != null && this.Element != null)
            {
                for (int i = 0; i < accordionItems.Count; i++)
                {
                    var item = new Syncfusion.XForms.Android.Accordion.AccordionItem(this.Control);
                    var itemtoAdd = accordionItems[i];
                    // ItemIndex records the starting position; the native item uses it when it
                    // delegates a collapse.
                    item.ItemIndex = i;
                    item.FormsAccordionItem = itemtoAdd;
                    this.UpdateNativeAccordionItemProperties(item, itemtoAdd);
                    // Each shared item now forwards its changes to AccordionItem_PropertyChanged
                    // until a collection event or a new Items collection detaches it.
                    itemtoAdd.PropertyChanged += this.AccordionItem_PropertyChanged;
                    nativeItems.Add(item);
                }
            }

            return nativeItems;
        }

        /// <Summary>
        /// Updates a property of the native accordion item.
        /// </Summary> 
        /// <param name="propertyName">Represents the propertyname.</param>
        /// <param name="formsaccordionItem">Represents the formsaccordion item.</param>
        /// <param name="nativeAccordionItem">Represents the Nativeaccordion item.</param>
        private void UpdateNativeAccordionItemProperty(string propertyName, XForms.Accordion.AccordionItem formsaccordionItem, Syncfusion.XForms.Android.Accordion.AccordionItem nativeAccordionItem)
        {
            // Changes that arrive before the native view has loaded are ignored here.
            if (this.Control == null || this.Element == null || !this.Control.IsViewLoaded)
            {
                return;
            }

            if (propertyName == "IsExpanded")
            {
                // Goes through the native item's IsExpanded setter, so expand-mode handling
                // applies.
                nativeAccordionItem.IsExpanded = formsaccordionItem.IsExpanded;
            }
            else if (propertyName == "HeaderBackgroundColor")
            {
                // The shared colour is converted to an Android colour before it is assigned.
                nativeAccordionItem.HeaderBackgroundColor = XamarinExtensions.GetNativePlatformColor(formsaccordionItem.HeaderBackgroundColor);
            }
            else if (propertyName == "Header")
            {
                // A new native view is created from the shared header each time it changes;
                // Content below works the same way.
                nativeAccordionItem.Header = CodeSharingHelper.CreateNativeView(formsaccordionItem.Header, this.Element, this.Context);
            }
            else if (propertyName == "Content")
            {
                nativeAccordionItem.Content = CodeSharingHelper.CreateNativeView(formsaccordionItem.Content, this.Element, this.Context);
            }
        }

        /// <Summary>
        /// UpdateNativeAccordingItemProperties.
        /// </Summary> 
        /// <param name="accordionItem">Represents the AccordionItem.</param>
        /// <param name="formsaccordionItem">Represents the formsAccordion Item.</param>
        private void UpdateNativeAccordionItemProperties(Syncfusion.XForms.Android.Accordion.AccordionItem accordionItem, XForms.Accordion.AccordionItem formsaccordionItem)
        {
            if (this.Control == null || this.Element == null || formsaccordionItem == null || accordionItem == null)
            {
                return;
            }

            // Header and Content are set before IsExpanded, so both views are in place when the
            // expansion state is applied, which may also start the accordion's expand-mode
            // handling.
            accordionItem.Header = CodeSharingHelper.CreateNativeView(formsaccordionItem.Header, this.Element, this.Context);
            accordionItem.Content = CodeSharingHelper.CreateNativeView(formsaccordionItem.Content, this.Element, this.Context);
            accordionItem.IsExpanded = formsaccordionItem.IsExpanded;
            accordionItem.HeaderBackgroundColor = XamarinExtensions.GetNativePlatformColor(formsaccordionItem.HeaderBackgroundColor);
        }

        #endregion
    }
}
