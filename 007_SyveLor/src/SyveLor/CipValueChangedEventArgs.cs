/*
 * Passes the new boolean value to CipValueChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class CipValueChangedEventArgs : EventArgs
    {
        public CipValueChangedEventArgs(bool cipValue)
        {
            CipValue = cipValue;
        }

        public bool CipValue { get; set; }
    }
}
