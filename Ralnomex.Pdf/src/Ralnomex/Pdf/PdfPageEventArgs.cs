/*
 * Event data naming the PdfPage that an event concerns.
 */
using System;

namespace Ralnomex.Pdf;

public class PdfPageEventArgs : EventArgs
{
    public PdfPage Page { get; }

    public PdfPageEventArgs(PdfPage page)
    {
        Page = page;
    }
}
