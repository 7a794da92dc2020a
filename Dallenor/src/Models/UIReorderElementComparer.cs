/*
 * Orders reorderable elements so visible ones come first by UIOrder and hidden ones follow, also
 * by UIOrder.
 */
using System.Collections.Generic;

namespace Dallenor.Models
{
    internal class UIReorderElementComparer<T> : Comparer<T> where T : UIReorderElement
    {
        public override int Compare(T x, T y)
        {
            // A hidden element with order 2 counts as 100002 and so sorts after a visible one with
            // order 50. This holds only while orders stay below 100000.
            int orderX = (x.UIIsVisible) ? x.UIOrder : x.UIOrder + 100000;
            int orderY = (y.UIIsVisible) ? y.UIOrder : y.UIOrder + 100000;
            if (orderX < orderY)
            {
                return -1;
            }
            if (orderX > orderY)
            {
                return 1;
            }
            return 0;
        }
    }
}
