/*
 * Holds an attachment's file name and content bytes, neither of which may be null.
 */
using System;

namespace Ralnomex.Pdf.Attachments
{
    public class PdfAttachment
    {
        public string Name { get; }

        public byte[] Content { get; }

        public PdfAttachment(string name, byte[] content)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Content = content ?? throw new ArgumentNullException(nameof(content));
        }
    }
}
