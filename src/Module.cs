using System;
using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    internal static class Module
    {
        //The panels' string table, indexed by key
        public static readonly ResourceDictionary Resources = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri("/AcWindows;component/QuickView/QuickViewStrings.xaml", UriKind.Relative));
    }
}
