/*
 * Carries a menu entry's current text to its select, left and right handlers.
 */
using System;


namespace Cubicle
{
    public class MenuEntryEventArgs : EventArgs
    {
        public string Text { get; private set; }

        public MenuEntryEventArgs(string Text)
        {
            this.Text = Text;
        }
    }
}
