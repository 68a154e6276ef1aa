// Example host: does the host program's part for both QuickView panels, on stand-in drawings.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace QuickViewHost
{
    public static class Program
    {
        /// <summary>
        /// Width in pixels bound to each thumbnail's Width through the item template's ImageWidth
        /// binding, so the 1x1 bitmap is scaled up to it.
        /// </summary>
        private const double ThumbnailWidth = 120;
        /// <summary>
        /// Given to both panels as pixels per wheel notch: one notch of delta 120 scrolls a level's
        /// thumbnails 60 pixels sideways.
        /// </summary>
        private const int MouseWheelPixels = 60;

        //Blank placeholder thumbnail
        private static readonly BitmapSource Thumbnail = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Gray8, null, new byte[] { 255 }, 1);

        [STAThread]
        public static void Main()
        {
            DocumentCollection docs = Application.DocumentManager;
            docs.Add(new Document("Drawing1.dwg", "Model", "Layout1", "Layout2"));
            docs.Add(new Document("Drawing2.dwg", "Model", "Layout1"));
            docs.Add(new Document("Plan.dwg", "Model", "Ground floor", "First floor"));
            // GetLayoutsData lists the layouts of MdiActiveDocument and GetLayoutItems
            // dereferences the drawing it gets, so an active drawing must exist before the layouts
            // panel asks for its items.
            docs.MdiActiveDocument = docs[0];

            System.Windows.Application app = new System.Windows.Application();
            QuickViewDocumentsControl documentsPanel = new QuickViewDocumentsControl(GetDocumentsData, PerformQVCommand, MouseWheelPixels);
            QuickViewLayoutsControl layoutsPanel = new QuickViewLayoutsControl(GetLayoutsData, MouseWheelPixels);
            // Every drawing gets the handler, so whichever one ran a command makes both panels
            // idle again; SendStringToExecute raises CommandEnded before it returns.
            foreach (Document doc in docs)
                doc.CommandEnded += (sender, e) => documentsPanel.Idle = layoutsPanel.Idle = true;

            Window documentsWindow = new Window { Title = "Drawings", Content = documentsPanel, Width = 600, SizeToContent = SizeToContent.Height };
            // EnsureHandle creates the documents window's native handle before Run shows the
            // window, so MainWindow.Handle is nonzero from here on.
            Application.MainWindow.Handle = new WindowInteropHelper(documentsWindow).EnsureHandle();
            new Window { Title = "Layouts", Content = layoutsPanel, Width = 600, SizeToContent = SizeToContent.Height }.Show();
            app.Run(documentsWindow);
        }

        //Documents panel: the open drawings at level 0, a drawing's layouts at level 1
        private static List<QuickViewData> GetDocumentsData(int iLevel, int iParentIndex)
        {
            DocumentCollection docs = Application.DocumentManager;
            // Level 1 is asked for when a drawing at level 0 is hovered or clicked, and
            // iParentIndex is that drawing's index, so its layouts are returned.
            if (iLevel == 1)
                return GetLayoutItems(1, docs[iParentIndex]);

            List<QuickViewData> items = new List<QuickViewData>();
            for (int i = 0; i < docs.Count; i++)
            {
                Document doc = docs[i];
                QuickViewData item = CreateItem(0, i, doc.Name);
                // Without HasChild the control would not ask for level 1 when this drawing is
                // hovered or clicked.
                item.HasChild = true;
                item.Active = doc == docs.MdiActiveDocument;
                // doc and item are declared inside the loop, so each handler keeps its own
                // drawing; it acts only when its item becomes active, because activating one item
                // also clears Active on the others of the level.
                item.ActiveChanged += (sender, e) =>
                {
                    if (item.Active)
                        docs.MdiActiveDocument = doc;
                };
                items.Add(item);
            }
            return items;
        }

        //Layouts panel: the active drawing's layouts at level 0
        private static List<QuickViewData> GetLayoutsData(int iLevel, int iParentIndex)
        {
            // Both arguments are ignored: layout items never set HasChild, so only level 0 is
            // asked for.
            return GetLayoutItems(0, Application.DocumentManager.MdiActiveDocument);
        }

        private static List<QuickViewData> GetLayoutItems(int level, Document doc)
        {
            List<QuickViewData> items = new List<QuickViewData>();
            for (int i = 0; i < doc.LayoutNames.Count; i++)
            {
                QuickViewData item = CreateItem(level, i, doc.LayoutNames[i]);
                item.CustomData = doc;
                // The Model layout keeps its name, because NameTextBox.Activate then leaves its
                // box read-only.
                item.IsImageNameEditable = doc.LayoutNames[i] != "Model";
                items.Add(item);
            }
            return items;
        }

        private static QuickViewData CreateItem(int level, int index, string name)
        {
            return new QuickViewData(level, index) { ImageName = name, ImageToolTip = name, Image = Thumbnail, ImageWidth = ThumbnailWidth };
        }

        //The host's window arranging, closing and saving is not rebuilt: the command is only reported
        private static void PerformQVCommand(QuickViewDocumentsControl.QVCommand command, int iLevel, int iItemIndex)
        {
            Console.WriteLine("{0} at level {1}, index {2}", command, iLevel, iItemIndex);
        }
    }
}
