using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Windows
{
    public class QuickViewLayoutsControl : QuickViewControl
    {
        /// <summary>
        /// Same idle notification value as the documents panel; it is compared against the layout
        /// menu command as an int.
        /// </summary>
        private const int IdleMessageCommand = 4096;

        private bool mInvokedExternalUI = false;

        public QuickViewLayoutsControl(GetListBoxData getListBoxData, int nMouseWheel)
            : base(getListBoxData, nMouseWheel)
        {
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

        //Handles the commands chosen from the layout context menu
        protected bool LayoutContextMenuHandler(LayoutContextMenu.Command cmd)
        {
            bool handled = false;

            if (cmd == LayoutContextMenu.Command.Rename)
            {
                NameTextBox txtRenameLayout = GetActiveImageTextBox();
                txtRenameLayout.Activate();
                handled = true;
            }
            else if (cmd == LayoutContextMenu.Command.Refresh)
            {
                UpdateAllActiveLevelPreviews(true, 1);
                handled = true;
            }
            else if ((int)cmd == IdleMessageCommand)
            {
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

            base.ListBoxItem_MouseEnter(sender, e);
        }

        //Override OnMouseRightButtonUp event handler - not documented in the base class
        protected override void ListBoxItem_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Nothing is shown while the editor is busy, matching the documents panel.
            if (!Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
                return;

            //Set the current active preview 
            ListBoxItem item = GetListBoxItemFromImageBorder(sender);
            int lvl = -1, index = -1;
            if (!FindLevelIndex(item, ref lvl, ref index))
                return;

            ActivateListBoxItem(sender as Border);

            QuickViewData qvData = (QuickViewData)item.DataContext;
            // Unlike the documents panel, this uses the MDI active document rather than the item's
            // CustomData, since this panel shows the active drawing's layouts.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null || doc.Editor == null || !doc.Editor.IsQuiescent)
                return;

            // Index 0 of the layout level clears the cross-level highlight before the menu opens.
            if (qvData.Index == 0) //See MED-29181  //MED-35122
                UpdateAllActiveLevelPreviews(false, 1);

            if (Autodesk.AutoCAD.Internal.Utils.IsDocumentInBlockEditor(doc))
            {
                doc.Editor.WriteMessage((string)Module.Resources["QV_BeditLayoutOptionsNotAvailable"] + "\n");
                return;
            }

            Util.CIPClickedLog("LAYOUT RCM");
            var wih = new System.Windows.Interop.WindowInteropHelper(Parent as Window);
            this.InvokedExternalUI = true;
            var lcm = new LayoutContextMenu(LayoutContextMenuHandler);
            // Blocks until the layout menu closes; the flag reset afterwards is skipped if Invoke
            // throws.
            lcm.Invoke(doc, index, wih.Handle);
            this.InvokedExternalUI = false;

            base.ListBoxItem_MouseRightButtonUp(sender, e);
        } //end override

        //Customise list box since it also hosts the levels
        protected override void CustomiseUI()
        {
            base.CustomiseUI();
        }


        //The methods below all refer to control resources that the XAML resource dictionary creates
        protected override UIElement GetControlPanel()
        {
            ResourceDictionary dict = System.Windows.Application.LoadComponent(new Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml", UriKind.Relative)) as ResourceDictionary;
            if (dict != null)
            {
                Border bd = dict["QVControlPanel"] as Border;
                StackPanel sp = bd.Child as StackPanel;

                mQVPinButton = Util.AddButton(dict, "QVPinButton", QVPinButton_Click, sp);
                if (mQVPinButton != null)
                    mQVPinButton.ToolTip = (string)Module.Resources["TT_QVL_CP_PIN"];
                Button b = Util.AddButton(dict, "QVNewLayoutButton", NewLayoutButton_Click, sp);
                if (b != null)
                    b.ToolTip = (string)Module.Resources["TT_QVL_CP_NEW"];
                b = Util.AddButton(dict, "QVPublishLayoutButton", PublishLayoutButton_Click, sp);
                if (b != null)
                    b.ToolTip = (string)Module.Resources["TT_QVL_CP_PUBLISH"];
                b = Util.AddButton(dict, "QVCloseButton", QVCloseButton_Click, sp);
                if (b != null)
                    b.ToolTip = (string)Module.Resources["TT_QVL_CP_CLOSE"];

                return bd;
            }
            return null;
        }

        protected override void SetToolTipPinButton(bool bIsPinned)
        {
            // Assumes GetControlPanel has created the pin button.
            if (bIsPinned)
                mQVPinButton.ToolTip = (string)Module.Resources["TT_QVL_CP_UNPIN"];
            else
                mQVPinButton.ToolTip = (string)Module.Resources["TT_QVL_CP_PIN"];
        }

        private void PublishLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Idle)
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                //If background publish is 0 then DWFs, etc. show up in the QuickView, must change Idle
                if ((short)Application.GetSystemVariable("BackgroundPlot") == 0)
                    Idle = false;

                Util.RunCommand(doc, "_publish", "PUBLISH", true);
                //The Publish user interface disables this window (but immediately some else gets focus so this does little
                // if the dialog shows we has to set focus back afterwards
                SetFocus(Application.MainWindow.Handle);
            }
        }

        private void NewLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Idle)
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                Idle = false;
                // The trailing newline ends the command input, so the new layout gets its default
                // name without prompting.
                Util.RunCommand(doc, "_layout _new\n", "NEW LAYOUT", true);
            }
        }
        private void QVPinButton_Click(object sender, RoutedEventArgs e)
        {
            mIsPinned = !mIsPinned;
            UpdatePinState(mIsPinned);
            Util.CIPClickedLog(mIsPinned ? "PINNED" : "UNPINNED");
            // The pin state is stored in the QVLAYOUTPIN system variable, separate from the
            // documents panel's pin.
            Application.SetSystemVariable("QVLAYOUTPIN", mIsPinned ? 1 : 0);
        }

        private void QVCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                Util.RunCommand(doc, "_QVLayoutClose", "", true);
            }
        }
    }
}
