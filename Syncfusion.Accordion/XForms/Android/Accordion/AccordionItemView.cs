// The expander of one native accordion item. A header tap goes through the accordion: its Expanding or
// Collapsing event may cancel it, the expand mode may keep the last open item open or close the others,
// and an item that opens is scrolled into sight. Each change of state is copied to the Forms item.
namespace Syncfusion.XForms.Android.Accordion
{
    using System.ComponentModel;
    using System.Linq;
    using global::Android.Content;
    using global::Android.OS;
    using Syncfusion.XForms.Accordion;

    [global::Android.Runtime.Preserve(AllMembers = true)]
    internal class AccordionItemView : Syncfusion.XForms.Android.Expander.SfExpander
    {
        private AccordionItem watchedItem;

        public AccordionItemView(Context context)
            : base(context)
        {
        }

        internal SfAccordion Accordion { get; set; }

        public override bool IsExpanded
        {
            get
            {
                return base.IsExpanded;
            }

            // The item sets its view before it stores the state, which the expand mode reads; so the
            // Forms item is told on the item's own IsExpanded change, once the state is stored.
            set
            {
                base.IsExpanded = value;
                var item = this.Item;
                if (item != null && item != this.watchedItem)
                {
                    this.watchedItem = item;
                    item.PropertyChanged += this.Item_PropertyChanged;
                }
            }
        }

        /// <summary>Gets the accordion item this view shows (null until the item is in the accordion's Items).</summary>
        private AccordionItem Item
        {
            get { return this.Accordion?.Items?.FirstOrDefault(x => x.AccordionItemView == this); }
        }

        /// <summary>
        /// True when this item is open, the mode is Single or Multiple and no other item is open: then
        /// the item must stay open.
        /// </summary>
        internal bool CanCollapseItemOnSingleAndMultipleExpandMode()
        {
            if (this.Accordion?.Items == null || !this.IsExpanded || this.Accordion.ExpandMode == ExpandMode.SingleOrNone)
            {
                return false;
            }

            return !this.Accordion.Items.Any(x => x.AccordionItemView != this && x.IsExpanded);
        }

        internal override void RaiseExpandingEvent()
        {
            var item = this.Item;
            if (item == null)
            {
                base.RaiseExpandingEvent();
                return;
            }

            if (!this.Accordion.RaiseExpandingEvent(false, item.ItemIndex))
            {
                return;
            }

            item.IsExpanded = true;
            this.Accordion.RaiseExpandedEvent(item.ItemIndex);

            // After the layout pass that the new size asked for, so the item's place is known.
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (this.Accordion?.Parent != null)
                {
                    this.Accordion.UpdateAutoScrollToPosition(this);
                }
            });
        }

        internal override void RaiseCollapsingEvent()
        {
            var item = this.Item;
            if (item == null)
            {
                base.RaiseCollapsingEvent();
                return;
            }

            if (this.CanCollapseItemOnSingleAndMultipleExpandMode() || !this.Accordion.RaiseCollapsingEvent(false, item.ItemIndex))
            {
                return;
            }

            item.IsExpanded = false;
            this.Accordion.RaiseCollapsedEvent(item.ItemIndex);
        }

        /// <summary>
        /// Copies the stored state to the Forms item as an internal change, so the renderer's echo of
        /// it back to the item is applied as it is and not run through the expand mode again.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (AccordionItem)sender;
            var formsItem = item.FormsAccordionItem;
            if (e.PropertyName == "IsExpanded" && formsItem != null && formsItem.IsExpanded != item.IsExpanded)
            {
                bool wasInternal = this.Accordion.IsInInternalChange;
                this.Accordion.IsInInternalChange = true;
                formsItem.IsExpanded = item.IsExpanded;
                this.Accordion.IsInInternalChange = wasInternal;
            }
        }
    }
}
