// Stand-in for Mindscape.Raygun4Net (crash reporting service client; outside library that no package registry
// serves), written from this program's calls. It sends nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public RaygunClient(string apiKey)
        {
        }

        public void Send(Exception exception, IList<string> tags)
        {
        }

        public void SendInBackground(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
        }
    }
}
