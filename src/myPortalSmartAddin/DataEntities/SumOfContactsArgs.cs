/*
 * Event arguments carrying one integer count, fixed when the object is built.
 */
using System;

namespace myPortalSmartAddin.DataEntities
{
    public class SumOfContactsArgs : EventArgs
    {
        public SumOfContactsArgs(int value)
        {
            Sum = value;
        }

        public int Sum { get; private set; }
    }
}
