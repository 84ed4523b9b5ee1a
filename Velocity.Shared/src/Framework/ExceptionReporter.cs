/*
 * Serializes an exception and its chain of inner exceptions into an indented XML report, either
 * returned as a string or written to a given writer. GetReport wraps a StringWriter, the
 * TextWriter overload wraps that in an indented XmlWriter, and the XmlWriter overload writes the
 * root element with a UTC timestamp and optional product attributes. The details of each exception
 * come from a recursive serializer. That serializer also consults a static table of extra writers
 * keyed by type, filled in the static constructor or through AddExceptionSpecificsWriter.
 */
namespace Velocity.Shared.Framework
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    public class ExceptionReporter
    {
        private string _productName;
        private string _productVersion;

        /// <summary>
        /// Namespace URI given to the report root and to most of the child elements.
        /// </summary>
        public static readonly string Namespace = "http://ns.vendor.example/exception-reporting/1";

        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        public string ProductVersion
        {
            get { return _productVersion; }
            set { _productVersion = value; }
        }

        public string GetReport(Exception x)
        {
            using (var w = new StringWriter())
            {
                WriteReport(w, x);
                return w.ToString();
            }
        }

        public void WriteReport(TextWriter w, Exception x)
        {
            var settings = new XmlWriterSettings
                           {
                               Indent = true
                           };

            // Disposing the XmlWriter flushes its output into w, so GetReport reads the complete
            // text once this returns.
            using (var xw = XmlWriter.Create(w, settings))
                WriteReport(xw, x);
        }

        public void WriteReport(XmlWriter w, Exception x)
        {
            w.WriteStartElement("ExceptionReport", Namespace);
            // UTC time in the "u" format, which its 'Z' suffix marks.
            w.WriteAttributeString("when", DateTime.UtcNow.ToString("u"));
            // A product name or version that is null, empty or only whitespace leaves its
            // attribute out of the report.
            if (!string.IsNullOrWhiteSpace(_productName))
                w.WriteAttributeString("productName", _productName);
            if (!string.IsNullOrWhiteSpace(_productVersion))
                w.WriteAttributeString("productVersion", _productVersion);

            w.WriteStartElement("Exception", Namespace);
            SerializeExceptionDetails(w, x);
            w.WriteEndElement();
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes Type, Source, Message and StackTrace, then any type-specific data, then recurses
        /// into the inner exception inside an InnerException element, so a chain A, B, C yields
        /// three nested levels.
        /// </summary>
        private static void SerializeExceptionDetails(XmlWriter w, Exception x)
        {
            // Any failure while writing ends this exception's details silently; elements already
            // written stay, so the report can be partial.
            try
            {
                // Only the short type name is written, without its namespace.
                w.WriteElementString("Type", Namespace, x.GetType().Name);
                // A failure reading or writing Source is caught here and a placeholder value is
                // written instead, so the remaining fields still follow.
                try
                {
                    w.WriteElementString("Source", Namespace, x.Source);
                }
                catch
                {
                    w.WriteElementString("Source", Namespace, "NOVALUE");
                }

                w.WriteElementString("Message", Namespace, x.Message);
                w.WriteElementString("StackTrace", Namespace, x.StackTrace);
                WriteExceptionSpecificData(w, x);

                if (x.InnerException != null)
                {
                    w.WriteStartElement("InnerException", Namespace);
                    SerializeExceptionDetails(w, x.InnerException);
                    w.WriteEndElement();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps an exact exception type to a writer of extra details; lookups use x.GetType(), so a
        /// subclass of a registered type gets no match.
        /// </summary>
        private static readonly Dictionary<Type, Action<XmlWriter, Exception>> ExceptionSpecificsWriters;

        static ExceptionReporter()
        {
            ExceptionSpecificsWriters = new Dictionary<Type, Action<XmlWriter, Exception>>();
            AddExceptionSpecificsWriter<TypeLoadException>(WriteTypeLoadExceptionSpecifics);
            AddExceptionSpecificsWriter<ReflectionTypeLoadException>(WriteReflectionTypeLoadExceptionSpecifics);
        }

        /// <summary>
        /// Wraps the typed writer in a cast from Exception; Dictionary.Add throws if T already has
        /// a writer, and because the table is static a registration applies to every reporter.
        /// </summary>
        public static void AddExceptionSpecificsWriter<T>(Action<XmlWriter, T> writer) where T : Exception
        {
            ExceptionSpecificsWriters.Add(typeof(T), (w, x) => writer(w, (T)x));
        }

        private static void WriteTypeLoadExceptionSpecifics(XmlWriter w, TypeLoadException x)
        {
            w.WriteElementString("TypeName", Namespace, x.TypeName);
        }

        /// <summary>
        /// Each loader exception gets its own LoaderException element holding its full recursive
        /// details.
        /// </summary>
        private static void WriteReflectionTypeLoadExceptionSpecifics(XmlWriter w, ReflectionTypeLoadException x)
        {
            foreach (var loaderException in x.LoaderExceptions)
            {
                w.WriteStartElement("LoaderException");
                SerializeExceptionDetails(w, loaderException);
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// An exception whose exact type has no registered writer adds nothing here.
        /// </summary>
        private static void WriteExceptionSpecificData(XmlWriter w, Exception x)
        {
            Action<XmlWriter, Exception> writer;
            if (!ExceptionSpecificsWriters.TryGetValue(x.GetType(), out writer))
                return;

            // If the registered writer throws, a WritingExceptionDetailException element records
            // the full type name and the error message, and the rest of the details still get
            // written.
            try
            {
                writer(w, x);
            }
            catch (Exception ex)
            {
                w.WriteStartElement("WritingExceptionDetailException");
                w.WriteElementString("TypeName", Namespace, x.GetType().ToString());
                w.WriteElementString("Message", Namespace, ex.Message);
                w.WriteEndElement();
            }
        }
    }
}
