// Stand-in for the host CAD program's API (Runtime), not the program itself.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    // Thrown for a system variable name that the host does not know.
    public class SystemVariableException : Exception
    {
        public SystemVariableException(string name)
            : base("Unknown system variable: " + name)
        {
        }
    }
}
