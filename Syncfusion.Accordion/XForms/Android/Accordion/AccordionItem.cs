/*
 * Native accordion item that holds a header view, a content view, an expansion state and a header
 * colour, and passes each one to an AccordionItemView it creates for itself. The Header and
 * Content setters push the view into that item view and raise PropertyChanged. The IsExpanded
 * setter checks the owning SfAccordion's IsInInternalChange flag and its expand-mode calls to
 * decide whether to apply the value at once or hand it to the accordion. Dispose clears the views
 * before it disposes the item view.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.Views;
using System.Security;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.XForms.Android.Accordion
{
    [SecuritySafeCritical]
    internal class AccordionItem : INotifyPropertyChanged, IDisposable
    {
        #region Field

        private View header;
        private View content;
        /// <summary>
        /// Holds only values this item actually applied; a collapse handed to the accordion leaves
        /// this field unchanged here.
        /// </summary>
        private bool isExpanded;
        private Color headerbackgroundColor;

        #endregion

        #region Constructor

        /// <summary>
        /// Reads accordion.Context to build the item view, so accordion must not be null; the view
        /// keeps the same accordion reference.
        /// </summary>
        public AccordionItem(SfAccordion accordion)
        {
            this.Accordion = accordion;
            this.AccordionItemView = new AccordionItemView(this.Accordion.Context);
            this.AccordionItemView.Accordion = accordion;
        }

        #endregion

        #region Interface Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public View Header 
        { 
            get
            {
                return this.header;
            }

            set
            {
                this.header = value;
                this.AccordionItemView.Header = value;
                this.RaisedOnPropertyChanged("Header");
            }
        }

        public View Content 
        {
            get
            {
                return this.content;
            }

            set
            {
                this.content = value;
                this.AccordionItemView.Content = value;
                this.RaisedOnPropertyChanged("Content");
            }
        }

        public bool IsExpanded 
        {
            get
            {
                return this.isExpanded;
            }

            // PropertyChanged is raised even when OnIsExpandedChanging passes the value to the
            // accordion instead of storing it.
            set
            {
                this.OnIsExpandedChanging(value);
                this.RaisedOnPropertyChanged("IsExpanded");
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        public Color HeaderBackgroundColor 
        { 
            get
            {
                return this.headerbackgroundColor;
            }

            // Unlike Header and Content, a colour change raises no PropertyChanged.
            set
            {
                this.headerbackgroundColor = value;
                this.AccordionItemView.HeaderBackgroundColor = value;
            }
        }

        internal AccordionItemView AccordionItemView { get; set;
        }

        /// <summary>
        /// Position passed to the accordion when a collapse is delegated to it.
        /// </summary>
        internal int ItemIndex { get; set; }

        internal SfAccordion Accordion { get; set; }

        /// <summary>
        /// Instance of Core Forms AccordionItem.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Verified")]
        internal XForms.Accordion.AccordionItem FormsAccordionItem { get; set; }

        #endregion

        #region Public Methods

        [SecuritySafeCritical]
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        internal void RaisedOnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Protected Methods 

        /// <summary>
        /// Header and Content are cleared through their setters, which write to AccordionItemView,
        /// so they must run before that view is disposed and set to null.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (this.Header != null)
                {
                    this.Header = null;
                }

                if (this.Content != null)
                {
                    this.Content = null;
                }

                if (this.AccordionItemView != null)
                {
                    this.AccordionItemView.Dispose();
                    this.AccordionItemView = null;
                }

                this.FormsAccordionItem = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// There are three paths. While the accordion has IsInInternalChange set, the value goes
        /// straight to the view and the field. An outside expand first lets the accordion apply its
        /// expand-mode rules with the flag raised, so any item it changes takes the direct path,
        /// and then applies the value. An outside collapse is applied directly only when the view's
        /// check returns false; otherwise it is handed to the accordion by ItemIndex.
        /// </summary>
        private void OnIsExpandedChanging(bool value)
        {
            if (this.Accordion == null)
            {
                this.AccordionItemView.IsExpanded = value;
            }

            if (this.Accordion.IsInInternalChange)
            {
                 this.AccordionItemView.IsExpanded = value;
                 this.isExpanded = value;
            }
            else if (value == true)
            {
                this.Accordion.IsInInternalChange = true;
                this.Accordion.UpdateAccordionItemsBasedOnExpandModes(false);
                // The flag must be cleared after the call, or later outside changes would skip
                // expand-mode handling.
                this.Accordion.IsInInternalChange = false;
                this.AccordionItemView.IsExpanded = value;
                this.isExpanded = value;
            }
            else
            {
                if (!this.AccordionItemView.CanCollapseItemOnSingleAndMultipleExpandMode())
                {
                    this.AccordionItemView.IsExpanded = value;
                    this.isExpanded = value;
                }
                else
                {
                    this.Accordion.UpdateIsExpandValueBasedOnIndex(this.ItemIndex, true);
                }
            }
        }

        #endregion
    }
}
