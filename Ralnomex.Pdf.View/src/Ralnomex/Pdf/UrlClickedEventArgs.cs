/*
 * Event arguments that carry the URL that was clicked.
 */
using System;

namespace Ralnomex.Pdf
{
    public class UrlClickedEventArgs : EventArgs
    {
        public string Url { get; }
        public UrlClickedEventArgs(string url)
        {
            Url = url;
        }
    }
}
