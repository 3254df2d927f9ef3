using System.IO;
using System.Reflection;
using Ralnomex.Qt.Gui;
using Ralnomex.Qt.Quick;

namespace Ralnomex.Pdf.View
{
    /// <summary>
    /// Serves the images embedded in an assembly to QML; the image id is the resource name. A
    /// name the assembly does not hold gives an empty image.
    /// </summary>
    internal class ResourcesImageProvider : QQuickImageProvider
    {
        private readonly Assembly _assembly;

        public ResourcesImageProvider(Assembly assembly)
        {
            _assembly = assembly;
        }

        public override QImage RequestImage(string id, System.Drawing.Size requestedSize)
        {
            using var stream = _assembly.GetManifestResourceStream(id);
            if (stream == null)
                return new QImage(0, 0, QImage.Format.FormatARGB32);

            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return QImage.FromData(memory.ToArray());
        }
    }
}
