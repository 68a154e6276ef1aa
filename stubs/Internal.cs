// Stand-in for the host CAD program's API (Internal), not the program itself.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        public static bool IsEditorReady { get; set; } = true;

        // The drawings that are open in the block editor.
        public static HashSet<Document> DocumentsInBlockEditor { get; } = new HashSet<Document>();

        public static bool IsDocumentInBlockEditor(Document doc)
        {
            return DocumentsInBlockEditor.Contains(doc);
        }
    }

    // The host's layout context menu: shows its commands and hands the picked one to the handler.
    public class LayoutContextMenu
    {
        public enum Command { Rename, Refresh }

        private readonly Func<Command, bool> mHandler;

        public LayoutContextMenu(Func<Command, bool> handler)
        {
            mHandler = handler;
        }

        // Blocks until the menu is closed.
        public void Invoke(Document doc, int layoutIndex, IntPtr owner)
        {
            ContextMenu menu = new ContextMenu();
            foreach (Command cmd in Enum.GetValues(typeof(Command)))
            {
                MenuItem item = new MenuItem { Header = cmd.ToString() };
                item.Click += (sender, e) => mHandler(cmd);
                menu.Items.Add(item);
            }
            DispatcherFrame frame = new DispatcherFrame();
            menu.Closed += (sender, e) => frame.Continue = false;
            menu.IsOpen = true;
            Dispatcher.PushFrame(frame);
        }
    }
}
