/*
 * Carries one ready flag, fixed at construction and read-only outside.
 */
namespace IXVEVO.Windows.Controls
{
    using System;

    public class RenderStatusEventArgs : EventArgs
    {
        public RenderStatusEventArgs(bool ready)
        {
            this.IsReady = ready;
        }

        public bool IsReady { get; private set; }
    }
}
