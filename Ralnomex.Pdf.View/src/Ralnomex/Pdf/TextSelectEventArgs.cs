/*
 * Event arguments that carry the selected text.
 */
using System;

namespace Ralnomex.Pdf
{
    public class TextSelectEventArgs : EventArgs
    {
        public string Text { get; }
        public TextSelectEventArgs(string text)
        {
            Text = text;
        }
    }
}
