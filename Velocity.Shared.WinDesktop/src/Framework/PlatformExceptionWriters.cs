/*
 * Registers with ExceptionReporter a writer that adds a FusionLog element to reports about
 * FileLoadException; Initialize must run first.
 */
using System.IO;
using System.Xml;
using Velocity.Shared.Framework;

namespace Velocity.Shared.WinDesktop.Framework
{
    public static class PlatformExceptionWriters
    {
        public static void Initialize()
        {
            ExceptionReporter.AddExceptionSpecificsWriter<FileLoadException>(WriteFileLoadExceptionSpecifics);
        }

        private static void WriteFileLoadExceptionSpecifics(XmlWriter w, FileLoadException x)
        {
            // A null log is written as the text "null", so the element is always present.
            w.WriteElementString("FusionLog", ExceptionReporter.Namespace, x.FusionLog ?? "null");
        }
    }
}
