// Stand-in for the Raygun crash-report client (Mindscape.Raygun4Net): nothing is sent over the
// network; a report is only written as a trace line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public RaygunClient(string apiKey)
        {
        }

        public void Send(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            Trace.WriteLine("Crash report (not sent): " + exception?.GetType().FullName + ": " + exception?.Message);
        }
    }
}
