/*
 * Returns the default QuickViewData list of a QuickView control. SetUIControl stores that control
 * in a static field shared by all instances, so it must run before GetQvDataList.
 */
using System.Windows;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    //Provides data the control can bind to
    internal class QuickViewDefaultDataProvider
    {
        private static QuickViewControl mQVCtrl;
        public static void SetUIControl(QuickViewControl qvCtrl)
        {
            mQVCtrl = qvCtrl;
        }
        public List<QuickViewData> GetQvDataList()
        {
                return mQVCtrl.QVDataDefaultList;
        }
   }
}
