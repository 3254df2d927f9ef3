// Stands in for the Qml registry of the Qt binding: a plain stand-in that records registered types
// and image providers, so a host can reach them by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Qt.Quick
{
    public static class Qml
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        private static readonly Dictionary<string, QQuickImageProvider> ImageProviders = new Dictionary<string, QQuickImageProvider>();

        /// <summary>
        /// Registered types by "uri/TypeName".
        /// </summary>
        public static IReadOnlyDictionary<string, Type> RegisteredTypes
        {
            get
            {
                lock (Types)
                    return new Dictionary<string, Type>(Types);
            }
        }

        /// <summary>
        /// The QML engine would read the QML files the assembly carries; there is none here.
        /// </summary>
        public static void RegisterResource(Assembly assembly, string name)
        {
        }

        public static void RegisterType<T>(string uri, int versionMajor, int versionMinor)
        {
            lock (Types)
                Types[uri + "/" + typeof(T).Name] = typeof(T);
        }

        public static void RegisterPaintedQuickItemType<T>(string uri, int versionMajor, int versionMinor) where T : QQuickPaintedItem
        {
            RegisterType<T>(uri, versionMajor, versionMinor);
        }

        public static void AddImageProvider(string name, QQuickImageProvider provider)
        {
            lock (ImageProviders)
                ImageProviders[name] = provider;
        }

        public static void RemoveImageProvider(string name)
        {
            lock (ImageProviders)
                ImageProviders.Remove(name);
        }

        public static QQuickImageProvider GetImageProvider(string name)
        {
            lock (ImageProviders)
                return ImageProviders.TryGetValue(name, out var provider) ? provider : null;
        }

        /// <summary>
        /// Resolves "image://provider/id" as an Image element's source does; null when no provider
        /// has that name.
        /// </summary>
        public static QImage RequestImage(string source, System.Drawing.Size requestedSize = default)
        {
            const string scheme = "image://";
            if (source == null || !source.StartsWith(scheme, StringComparison.Ordinal))
                return null;
            var path = source.Substring(scheme.Length);
            var slash = path.IndexOf('/');
            if (slash < 0)
                return null;
            return GetImageProvider(path.Substring(0, slash))?.RequestImage(path.Substring(slash + 1), requestedSize);
        }
    }
}
