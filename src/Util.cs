using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Windows
{
    internal static class Util
    {
        //A null click handler makes a parent item for a submenu
        public static MenuItem AddChildtoContextMenu(ContextMenu menu, string header, RoutedEventHandler click, bool enabled = true)
        {
            return AddChild(menu, header, click, enabled);
        }

        public static MenuItem AddChildToMenu(MenuItem menu, string header, RoutedEventHandler click)
        {
            return AddChild(menu, header, click, true);
        }

        private static MenuItem AddChild(ItemsControl parent, string header, RoutedEventHandler click, bool enabled)
        {
            MenuItem item = new MenuItem { Header = header, IsEnabled = enabled };
            if (click != null)
                item.Click += click;
            parent.Items.Add(item);
            return item;
        }

        //Returns null where the dictionary has no button of that key
        public static Button AddButton(ResourceDictionary dict, string key, RoutedEventHandler click, StackPanel panel)
        {
            Button b = dict[key] as Button;
            if (b != null)
            {
                b.Click += click;
                panel.Children.Add(b);
            }
            return b;
        }

        //The newline added here runs the command; "_layout _new\n" brings its own to take the default layout name
        public static void RunCommand(Document doc, string command, string cipName, bool echoCommand)
        {
            doc.SendStringToExecute(command + "\n", true, false, echoCommand);
            if (!string.IsNullOrEmpty(cipName))
                CIPClickedLog(cipName);
        }

        //Usage log
        public static void CIPClickedLog(string name)
        {
            Trace.WriteLine("QuickView CIP clicked: " + name);
        }
    }
}
