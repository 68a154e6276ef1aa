/*
 * Builds a stack of horizontal thumbnail list boxes, one per level, with a subclass's control
 * panel below them. CustomiseUI fetches level 0 through the host callback and fills the first list
 * box from a QuickViewDefaultDataProvider that was registered in the constructor. After that it
 * sets the content. Hovering over or clicking a thumbnail's border asks the callback for that
 * item's children and shows them in the next level, which is created on demand and placed above
 * the others. A click also makes the item the only active one of its level and records it in
 * mActiveLBI, where the name lookup helpers start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    //Base of the QuickView panels: levels of thumbnails, one horizontal list box each, above a control panel
    public abstract class QuickViewControl : UserControl
    {
        //The host's callback for a level's items: level 0's (parent -1), or the children of item iParentIndex of the level below
        public delegate List<QuickViewData> GetListBoxData(int iLevel, int iParentIndex);

        //One level of thumbnails
        protected class QuickViewLevel
        {
            private readonly ListBox mListBox;

            public QuickViewLevel(ListBox lb)
            {
                mListBox = lb;
            }

            public ListBox GetListBox()
            {
                return mListBox;
            }
        }

        private readonly GetListBoxData mGetListBoxData;
        private readonly int mMouseWheel; //pixels scrolled a wheel notch
        private readonly StackPanel mRootPanel = new StackPanel(); //levels from the top down, then the control panel
        /// <summary>
        /// Null until CustomiseUI runs.
        /// </summary>
        private List<QuickViewData> mQVDataDefaultList;

        /// <summary>
        /// Index i holds level i's list box; mRootPanel holds them in reverse, so with two levels
        /// its children are level 1, level 0, then the control panel.
        /// </summary>
        protected List<QuickViewLevel> mLevelArray = new List<QuickViewLevel>();
        /// <summary>
        /// The item last activated by a click; while it is null, FindNameInListBoxDataTemplate
        /// returns null.
        /// </summary>
        protected ListBoxItem mActiveLBI;
        protected bool mbAllActiveLevelPreviewsSelected = false;
        protected bool mIsPinned = false;
        protected Button mQVPinButton;

        /// <summary>
        /// Win32 SetFocus: gives keyboard focus to a native window and returns the handle that had
        /// it before, or zero.
        /// </summary>
        [DllImport("user32.dll")]
        protected static extern IntPtr SetFocus(IntPtr hWnd);

        protected QuickViewControl(GetListBoxData getListBoxData, int nMouseWheel)
        {
            mGetListBoxData = getListBoxData;
            mMouseWheel = nMouseWheel;
            // The control is registered with the provider before CustomiseUI asks it for level 0's
            // list.
            QuickViewDefaultDataProvider.SetUIControl(this);
        }

        //Level 0's items as the host gave them
        internal List<QuickViewData> QVDataDefaultList
        {
            get
            {
                return mQVDataDefaultList;
            }
        }

        //Cleared by the panels' buttons before they start a command, set back by the host when it ends
        public bool Idle { get; set; } = true;

        public void UpdatePinState(bool bIsPinned)
        {
            mIsPinned = bIsPinned;
            SetToolTipPinButton(bIsPinned);
        }

        protected abstract UIElement GetControlPanel();

        protected abstract void SetToolTipPinButton(bool bIsPinned);

        /// <summary>
        /// Stores the callback's level 0 list first, and sets Content only after every part is in
        /// the root panel.
        /// </summary>
        protected virtual void CustomiseUI()
        {
            mQVDataDefaultList = mGetListBoxData(0, -1);
            AddLevel().ItemsSource = new QuickViewDefaultDataProvider().GetQvDataList();
            UIElement controlPanel = GetControlPanel();
            if (controlPanel != null)
                mRootPanel.Children.Add(controlPanel);
            Content = mRootPanel;
        }

        //Adds a level above the others and returns its list box
        private ListBox AddLevel()
        {
            ListBox lb = new ListBox { ItemTemplate = CreateItemTemplate() };
            FrameworkElementFactory itemsPanel = new FrameworkElementFactory(typeof(StackPanel));
            itemsPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            lb.ItemsPanel = new ItemsPanelTemplate(itemsPanel);
            // With logical scrolling the offset would count items, not pixels, and would not match
            // the pixel offsets the wheel handler computes.
            ScrollViewer.SetCanContentScroll(lb, false); //scroll by pixels
            // The tunnelling preview event runs before the list box's ScrollViewer handles the
            // wheel itself.
            lb.PreviewMouseWheel += ListBox_PreviewMouseWheel;
            mLevelArray.Add(new QuickViewLevel(lb));
            // Inserting at 0 puts each new level above the existing ones and keeps the control
            // panel last.
            mRootPanel.Children.Insert(0, lb);
            return lb;
        }

        //The thumbnail in a border that receives the mouse, then the file type icon and the name
        private DataTemplate CreateItemTemplate()
        {
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            image.SetBinding(ToolTipProperty, new Binding("ImageToolTip"));
            image.SetBinding(WidthProperty, new Binding("ImageWidth"));

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            // The handlers sit on the thumbnail's border, so only the thumbnail, not the caption
            // below it, reacts to hover and clicks.
            border.AddHandler(MouseEnterEvent, new MouseEventHandler(ListBoxItem_MouseEnter));
            border.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(ListBoxItem_MouseLeftButtonUp));
            border.AddHandler(MouseRightButtonUpEvent, new MouseButtonEventHandler(ListBoxItem_MouseRightButtonUp));
            border.AppendChild(image);

            FrameworkElementFactory icon = new FrameworkElementFactory(typeof(Image));
            icon.SetBinding(Image.SourceProperty, new Binding("FileTypeIcon"));
            // The name ImageTextName lets GetActiveImageTextBox find this box through the
            // template.
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(NameTextBox), "ImageTextName");
            // Two-way, so a committed rename is written into the item's ImageName.
            name.SetBinding(NameTextBox.ActualTextProperty, new Binding("ImageName") { Mode = BindingMode.TwoWay });
            name.SetBinding(MaxWidthProperty, new Binding("TextBoxMaxWidth"));
            FrameworkElementFactory caption = new FrameworkElementFactory(typeof(StackPanel));
            caption.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            caption.AppendChild(icon);
            caption.AppendChild(name);

            FrameworkElementFactory item = new FrameworkElementFactory(typeof(StackPanel));
            item.AppendChild(border);
            item.AppendChild(caption);
            return new DataTemplate { VisualTree = item };
        }

        protected virtual void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowChildren(GetListBoxItemFromImageBorder(sender));
        }

        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ActivateListBoxItem(sender as Border);
        }

        //Left to the panels; the event goes on to the list box, whose context menu then opens
        protected virtual void ListBoxItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sv = FindVisualChild<ScrollViewer>((ListBox)sender);
            if (sv == null)
                return;
            // One notch gives a Delta of 120 and MouseWheelDeltaForOneLine is 120, so with
            // mMouseWheel 60 the offset drops by 60 pixels, towards the left; a Delta of -120
            // moves it 60 to the right. Marking the event handled keeps the ScrollViewer from
            // scrolling as well.
            sv.ScrollToHorizontalOffset(sv.HorizontalOffset - e.Delta / (double)Mouse.MouseWheelDeltaForOneLine * mMouseWheel);
            e.Handled = true;
        }

        //Shows the item's children in the next level, when it has any
        private void ShowChildren(ListBoxItem item)
        {
            int level = -1, index = -1;
            // An item outside every level, or one without children, leaves the next level as it
            // is.
            if (!FindLevelIndex(item, ref level, ref index) || !((QuickViewData)item.DataContext).HasChild)
                return;
            // Since level is below Count, a missing next level can only be index Count, which is
            // exactly where AddLevel appends; the children are fetched afresh on every hover.
            ListBox lb = level + 1 < mLevelArray.Count ? mLevelArray[level + 1].GetListBox() : AddLevel();
            lb.ItemsSource = mGetListBoxData(level + 1, index);
        }

        protected void ActivateListBoxItem(Border bd)
        {
            ListBoxItem item = GetListBoxItemFromImageBorder(bd);
            int level = -1, index = -1;
            if (!FindLevelIndex(item, ref level, ref index))
                return;
            mActiveLBI = item;
            QuickViewData qvActive = (QuickViewData)item.DataContext;
            // The others are cleared before the clicked item is set, so the host's ActiveChanged
            // sees the clicked item as the only active one in its level.
            foreach (QuickViewData qvData in mLevelArray[level].GetListBox().Items)
                if (qvData != qvActive)
                    qvData.Active = false;
            qvActive.Active = true; //raises ActiveChanged for the host
            ShowChildren(item);
        }

        //The border's templated parent is the item's content presenter, whose templated parent is the item
        protected ListBoxItem GetListBoxItemFromImageBorder(object sender)
        {
            Border bd = sender as Border;
            // Null for anything that is not a border inside a list box item's template, which
            // FindLevelIndex then rejects.
            ContentPresenter cp = bd == null ? null : bd.TemplatedParent as ContentPresenter;
            return cp == null ? null : cp.TemplatedParent as ListBoxItem;
        }

        protected bool FindLevelIndex(ListBoxItem item, ref int level, ref int index)
        {
            if (item == null)
                return false;
            for (int i = 0; i < mLevelArray.Count; i++)
            {
                // IndexFromContainer returns -1 for a container that this list box did not
                // generate; levels are tried from 0 upwards.
                int found = mLevelArray[i].GetListBox().ItemContainerGenerator.IndexFromContainer(item);
                if (found >= 0)
                {
                    level = i;
                    index = found;
                    return true;
                }
            }
            return false;
        }

        //The element of that name in the active item's data template
        protected T FindNameInListBoxDataTemplate<T>(string name) where T : class
        {
            // The item's first ContentPresenter, found depth-first, carries the data template from
            // CreateItemTemplate, and FindName must be given that presenter as the template's
            // parent.
            ContentPresenter cp = mActiveLBI == null ? null : FindVisualChild<ContentPresenter>(mActiveLBI);
            if (cp == null || cp.ContentTemplate == null)
                return null;
            return cp.ContentTemplate.FindName(name, cp) as T;
        }

        protected NameTextBox GetActiveImageTextBox()
        {
            return FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
        }

        //Selects (true) or clears (false) the active item of every level up to iLevel
        protected void UpdateAllActiveLevelPreviews(bool bSelect, int iLevel)
        {
            // Stops at the last existing level; a negative iLevel touches no list box but still
            // sets the flag.
            for (int i = 0; i <= iLevel && i < mLevelArray.Count; i++)
            {
                ListBox lb = mLevelArray[i].GetListBox();
                // Selects the first active item of the level, or clears the selection when none of
                // its items is active.
                lb.SelectedItem = bSelect ? lb.Items.OfType<QuickViewData>().FirstOrDefault(qvData => qvData.Active) : null;
            }
            mbAllActiveLevelPreviewsSelected = bSelect;
        }

        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first: a child's own subtree is searched before its later siblings, and
                // the parent itself is never tested.
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
