using System;
using System.IO;
using Xunit;

// The tests share the engine, its lock switch and the viewer's static settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralnomex.Tests
{
    /// <summary>
    /// The test PDFs under Data: sample.pdf (two pages: text with a web address, a link to page 2,
    /// a text note, an ink stroke, a WAV file attachment, a named destination "chapter2", an
    /// embedded readme.txt and a 2x2 image; page 2 is rotated 90) and encrypted.pdf (user password
    /// "secret").
    /// </summary>
    internal static class TestFiles
    {
        public static string Sample => Path.Combine(AppContext.BaseDirectory, "Data", "sample.pdf");
        public static string Encrypted => Path.Combine(AppContext.BaseDirectory, "Data", "encrypted.pdf");

        public static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "ralnomex-" + Guid.NewGuid() + extension);
        }
    }
}
