// Stand-in for the host CAD program's API (ApplicationServices), not the program itself:
// only the members that src/ and the example host call, with a plain working behaviour.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        // Integers are kept boxed as short, as the host keeps them.
        private static readonly Dictionary<string, object> mSystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "BackgroundPlot", (short)2 },
            { "QVDRAWINGPIN", (short)0 },
            { "QVLAYOUTPIN", (short)0 },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static HostWindow MainWindow { get; } = new HostWindow();

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!mSystemVariables.TryGetValue(name, out value))
                throw new SystemVariableException(name);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (!mSystemVariables.ContainsKey(name))
                throw new SystemVariableException(name);
            mSystemVariables[name] = value is int ? Convert.ToInt16(value) : value;
        }
    }

    // The host's main window, known to the panels only by its handle.
    public class HostWindow
    {
        public IntPtr Handle { get; set; }
    }

    public class DocumentCollection : Collection<Document>
    {
        public Document MdiActiveDocument { get; set; }
    }

    // A drawing: its name and layout names stand in for the drawing's database.
    public class Document
    {
        public Document(string name, params string[] layoutNames)
        {
            Name = name;
            LayoutNames = new List<string>(layoutNames);
        }

        public string Name { get; }

        public List<string> LayoutNames { get; }

        public Editor Editor { get; } = new Editor();

        // Raised when a command sent by SendStringToExecute has ended.
        public event EventHandler CommandEnded;

        // No command is carried out: it is echoed on the editor and reported as ended.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand)
                Editor.WriteMessage(command);
            CommandEnded?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Editor
    {
        public bool IsQuiescent { get; set; } = true;

        // Standard output stands in for the command line.
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }
    }
}
