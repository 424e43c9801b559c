/*
 * Tells IsQueueDialogOpenChanged subscribers whether the upload queue dialog is now open.
 */
using System;

namespace SyveLor
{
    public class IsQueueDialogOpenChangedEventArgs : EventArgs
    {
        public IsQueueDialogOpenChangedEventArgs(bool isQueueDialogOpen)
        {
            IsQueueDialogOpen = isQueueDialogOpen;
        }

        public bool IsQueueDialogOpen { get; set; }
    }
}
