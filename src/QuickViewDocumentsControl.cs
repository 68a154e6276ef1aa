/*
 * Specialises the QuickView control for open drawings, where level 0 holds document previews and
 * level 1 holds a document's layouts. Right-clicking a level 0 preview rebuilds a WPF context
 * menu. Its items go through CallCommand to the PerformQVCommand delegate given at construction,
 * together with the active item's level and index. Right-clicking a level 1 preview instead opens
 * the blocking LayoutContextMenu, whose chosen commands come back through
 * LayoutContextMenuHandler. The control panel loaded from the XAML dictionary adds pin, new, open
 * and close buttons; new and open use the inherited Idle flag to ignore clicks while a command
 * starts.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Windows
{
    public class QuickViewDocumentsControl : QuickViewControl
    {
        /// <summary>
        /// iItemIndex receives the active item's index within its level, as passed by
        /// CallCommand.
        /// </summary>
        public delegate void PerformQVCommand(QVCommand command, int iLevel, int iItemIndex);

        //Commands offered by the documents context menu
        public enum QVCommand { WindowsArrangeIcons = 0, WindowsTileVertically = 1, WindowsTileHorizontally = 2, WindowsCascade = 3, CopyFileAsALink = 4, CloseAll = 5, CloseOtherFiles = 6, SaveAll = 7, CloseFile = 8 };

        /// <summary>
        /// Compared with the int form of a LayoutContextMenu command. A match only moves focus to
        /// the main window and is reported as unhandled.
        /// </summary>
        private const int IdleMessageCommand = 4096;

        /// <summary>
        /// May be null, in which case CallCommand drops every menu command.
        /// </summary>
        private PerformQVCommand mPerformQVCommand;
        /// <summary>
        /// True only while the layout context menu opened by ListBoxItem_MouseRightButtonUp is
        /// showing, since Invoke blocks until that menu closes.
        /// </summary>
        private bool mInvokedExternalUI = false;

        //Constructor
        public QuickViewDocumentsControl(GetListBoxData getListBoxData, PerformQVCommand performQVCommand, int nMouseWheel)
            : base(getListBoxData, nMouseWheel)
        {
            mPerformQVCommand = performQVCommand;

            CustomiseUI();
        }

        public bool InvokedExternalUI
        {
            get
            {
                return mInvokedExternalUI;
            }
            set
            {
                mInvokedExternalUI = value;
            }
        }

        //The implementation of this command requires it be able to process a command if the command
        //came from the layout or models tab quickview control
        protected bool LayoutContextMenuHandler(LayoutContextMenu.Command cmd)
        {
            // Returns true only for Rename and Refresh. Every other command, including the idle
            // message, is left unhandled for the caller.
            bool handled = false;

            if (cmd == LayoutContextMenu.Command.Rename)
            {
                // Rename edits the name box of the current active preview, which the right-click
                // made active before the menu was shown.
                NameTextBox txtRenameLayout = GetActiveImageTextBox();
                txtRenameLayout.Activate();
                handled = true;
            }
            else if (cmd == LayoutContextMenu.Command.Refresh)
            {
                // Refresh calls UpdateAllActiveLevelPreviews with true. The same method is called
                // with false elsewhere to clear the cross-level highlight.
                UpdateAllActiveLevelPreviews(true, 1);
                handled = true;
            }
            else if ((int)cmd == IdleMessageCommand)
            {
                // Focus goes back to the AutoCAD main window through its native handle.
                SetFocus(Application.MainWindow.Handle);
            }
            return handled;
        }

        //Override OnMouseEnter event handler - not documented in the base class
        protected override void ListBoxItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Border bd = sender as Border; //The sender will be the image border
            if (bd != null)
            {
                ContentPresenter cp = bd.TemplatedParent as ContentPresenter; //Get it's parent content presenter
                if (cp != null)
                {
                    ListBoxItem lbiActive = cp.TemplatedParent as ListBoxItem; //Get the content which should be the active list box item
                    if (mActiveLBI != lbiActive) //if the list box item is NOT the active item and....
                        if (mbAllActiveLevelPreviewsSelected)  //we've highlighted preview images across the levels
                            UpdateAllActiveLevelPreviews(false, 1); //clear the highlight
                }
            }

            // The base handler always runs, after the highlight check.
            base.ListBoxItem_MouseEnter(sender, e);
        }

        //Override OnMouseRightButtonUp event handler - not documented in the base class
        //We need this because Documents tab uses different context menus from Models and Layout tab
        protected override void ListBoxItem_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Right-clicks are ignored while the editor is not ready; neither a menu nor the base
            // handler runs.
            if (!Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
                return;

            //Set the current active preview 
            ListBoxItem item = GetListBoxItemFromImageBorder(sender);
            int lvl = -1, index = -1;
            // Items that cannot be found in any level are ignored, so lvl and index are valid from
            // here on.
            if (!FindLevelIndex(item, ref lvl, ref index))
                return;

            // Makes the clicked preview active before any menu is built. The Documents menu label
            // and its commands read the active item afterwards.
            ActivateListBoxItem(sender as Border);

            //Level 0 are Document thumbnail images, level 1 are Layout thumbnail images
            if (lvl == 0) //Documents
                DocumentsContextMenu(mLevelArray[0].GetListBox());
            else if (lvl == 1) //Layouts
            {
                // Layout previews carry their owning Document in CustomData. A missing document or
                // a busy editor ends the handler without calling the base.
                QuickViewData qvData = (QuickViewData)item.DataContext;
                Document doc = qvData.CustomData as Document;
                if (doc == null || doc.Editor == null || !doc.Editor.IsQuiescent)
                    return;

                // Right-clicking the first layout item clears the cross-level highlight before the
                // menu opens.
                if (qvData.Index == 0) //See MED-29181 //MED-35122
                    UpdateAllActiveLevelPreviews(false, 1);

                if (Autodesk.AutoCAD.Internal.Utils.IsDocumentInBlockEditor(doc))
                {
                    // The message goes to the MDI active document's editor rather than to doc, and
                    // the base handler is skipped.
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage((string)Module.Resources["QV_BeditLayoutOptionsNotAvailable"] + "\n");
                    return;
                }

                Util.CIPClickedLog("LAYOUT RCM");
                // The layout menu is parented to the native handle of the Window hosting this
                // control.
                var wih = new System.Windows.Interop.WindowInteropHelper(Parent as Window);
                // Set around the blocking Invoke so other code can tell that the external menu is
                // open.
                this.InvokedExternalUI = true;
                var lcm = new LayoutContextMenu(LayoutContextMenuHandler);
                lcm.Invoke(doc, index, wih.Handle); //The call to layout context menu blocks until its context menu is closed
                this.InvokedExternalUI = false;
                //Do not handle = true since we want the event to continue the listbox is bound to
            } //end Layouts

            // Reached for level 0, for level 1 after the layout menu closes, and for any other
            // level, which gets no menu here.
            base.ListBoxItem_MouseRightButtonUp(sender, e);
        } //end override

        //Customise list box since it also hosts the levels
        protected override void CustomiseUI()
        {
            base.CustomiseUI();
        }

        /////////////////////////////////////////////////////////////////
        private void DocumentsContextMenu(ListBox lb)
        {
            // The menu is created once per list box and rebuilt from scratch on each right-click,
            // so the file name and the document count are current.
            if (lb.ContextMenu == null)
                lb.ContextMenu = new ContextMenu();

            lb.ContextMenu.Items.Clear();

            //Add menu options
            int docCount = Application.DocumentManager.Count;
            MenuItem windowsItem = Util.AddChildtoContextMenu(lb.ContextMenu, "Windows", null);
            Util.AddChildToMenu(windowsItem, (string)Module.Resources["QVMenuMenu_ArrangeIcons"], ArrangeIcons_Click);
            Util.AddChildToMenu(windowsItem, (string)Module.Resources["QVMenu_TileVertically"], TileVertically_Click);
            Util.AddChildToMenu(windowsItem, (string)Module.Resources["QVMenu_TileHorizontally"], TileHorizontally_Click);
            Util.AddChildToMenu(windowsItem, (string)Module.Resources["QVMenu_Cascade"], Cascade_Click);
            Util.AddChildtoContextMenu(lb.ContextMenu, (string)Module.Resources["QVMenu_CopyFilesasaLink"], CopyFilesasaLink_Click);
            lb.ContextMenu.Items.Add(new Separator());
            Util.AddChildtoContextMenu(lb.ContextMenu, (string)Module.Resources["QVMenu_CloseAll"], CloseAll_Click);
            // The extra argument is docCount != 1, so it is false for Close Other Files when
            // exactly one drawing is open.
            Util.AddChildtoContextMenu(lb.ContextMenu, (string)Module.Resources["QVMenu_CloseOtherFiles"], CloseOtherFiles_Click, docCount != 1);
            Util.AddChildtoContextMenu(lb.ContextMenu, (string)Module.Resources["QVMenu_SaveAll"], SaveAll_Click);

            lb.ContextMenu.Items.Add(new Separator());

            // If the active item cannot be found, the name is null and the label ends with the
            // resource text followed by a space.
            string sActiveFileName = GetActiveFileName();
            Util.AddChildtoContextMenu(lb.ContextMenu, (string)Module.Resources["QVMenu_CloseFILENAME"] + " " + sActiveFileName, CloseFILENAME_Click);

            Util.CIPClickedLog("DOCUMENT RCM");
        }

        /////////////////////////////////////////////////////////////////
        private string GetActiveFileName()
        {
            string sActiveFileName = null;
            int curLevel = -1;
            int curIndex = -1;

            // The name is read only when the active item can be found; otherwise null is returned.
            if (FindLevelIndex(mActiveLBI, ref curLevel, ref curIndex))
            {
                // Looks up the NameTextBox named ImageTextName from the list box item template and
                // takes its ActualText.
                NameTextBox txtActiveName = FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
                if (txtActiveName != null)
                    sActiveFileName = txtActiveName.ActualText;
            }

            return sActiveFileName;
        }

        //Context menu click handlers
        private void ArrangeIcons_Click(object sender, RoutedEventArgs e)
        {
            // Each menu handler only maps its item to a QVCommand value; the delegate does the
            // actual work.
            CallCommand(QVCommand.WindowsArrangeIcons);
        }
        private void TileVertically_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsTileVertically);
        }
        private void TileHorizontally_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsTileHorizontally);
        }
        private void Cascade_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsCascade);
        }
        private void CopyFilesasaLink_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CopyFileAsALink);
        }
        private void CloseAll_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CloseAll);
        }
        private void CloseOtherFiles_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CloseOtherFiles);
        }
        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.SaveAll);
        }
        private void CloseFILENAME_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CloseFile);
        }
        ///////////////////////////////////////////////////////////////
        private void CallCommand(QVCommand qvCommand)
        {
            int curLevel = -1;
            int curIndex = -1;

            //Get currently active tab and its level - menu is based on the active level
            if (FindLevelIndex(mActiveLBI, ref curLevel, ref curIndex) && mPerformQVCommand != null)
                mPerformQVCommand(qvCommand, curLevel, curIndex);
        }

        //The methods below all refer to control resources that the XAML resource dictionary creates
        protected override UIElement GetControlPanel()
        {
            // The dictionary is loaded again on every call, from a relative pack URI into the
            // AcWindows assembly.
            ResourceDictionary dict = System.Windows.Application.LoadComponent(new Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml", UriKind.Relative)) as ResourceDictionary;
            if (dict != null)
            {
                Border bd = dict["QVControlPanel"] as Border;
                // Buttons are appended to the StackPanel inside the QVControlPanel border in the
                // order pin, new, open, close.
                StackPanel sp = bd.Child as StackPanel;

                // The pin button is kept in mQVPinButton because SetToolTipPinButton changes its
                // tooltip later; that method expects the field to be non-null.
                mQVPinButton = Util.AddButton(dict, "QVPinButton", QVPinButton_Click, sp);
                if (mQVPinButton != null)
                    mQVPinButton.ToolTip = (string)Module.Resources["TT_QVD_CP_PIN"];
                Button b = Util.AddButton(dict, "QVNewDrawingButton", QVNewDrawingButton_Click, sp);
                if (b != null)
                    b.ToolTip = (string)Module.Resources["TT_QVD_CP_NEW"];
                b = Util.AddButton(dict, "QVOpenDrawingButton", QVOpenDrawingButton_Click, sp);
                if (b != null)
                    b.ToolTip = (string)Module.Resources["TT_QVD_CP_OPEN"];
                b = Util.AddButton(dict, "QVCloseButton", QVCloseButton_Click, sp);
                if (b != null)
                    b.ToolTip = (string)Module.Resources["TT_QVD_CP_CLOSE"];
                return bd;
            }
            // Null means no control panel, returned when the loaded component is not a
            // ResourceDictionary.
            return null;
        }

        protected override void SetToolTipPinButton(bool bIsPinned)
        {
            // The pinned state shows the unpin tooltip and the unpinned state shows the pin
            // tooltip, so the tooltip names the action a click would take.
            if (bIsPinned)
                mQVPinButton.ToolTip = (string)Module.Resources["TT_QVD_CP_UNPIN"];
            else
                mQVPinButton.ToolTip = (string)Module.Resources["TT_QVD_CP_PIN"];
        }

        private void QVNewDrawingButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Idle)
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Idle is cleared before the command starts, so further new and open clicks return
                // early until Idle is set true again.
                Idle = false;
                Util.RunCommand(doc, "_qnew", "NEW DOCUMENT", true);
            }
        }
        private void QVOpenDrawingButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Idle)
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                Idle = false;
                // Uses the same Idle guard as the new-drawing button.
                Util.RunCommand(doc, "_open", "", true);
            }
        }
        private void QVPinButton_Click(object sender, RoutedEventArgs e)
        {
            // Flips the pin state, updates the control through UpdatePinState, and stores it in
            // QVDRAWINGPIN as 1 or 0 so the system variable matches the control.
            mIsPinned = !mIsPinned;
            UpdatePinState(mIsPinned);
            Util.CIPClickedLog(mIsPinned ? "PINNED" : "UNPINNED");
            Application.SetSystemVariable("QVDRAWINGPIN", mIsPinned ? 1 : 0);
        }

        private void QVCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike new and open, closing neither checks nor clears Idle.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                Util.RunCommand(doc, "_QVDrawingClose", "", true);
            }
        }
    }
}
