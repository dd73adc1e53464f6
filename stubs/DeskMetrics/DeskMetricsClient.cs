// Stand-in for the analytics vendor's client library (Com.DeskMetrics.DeskMetricsClient), which
// cannot be had here. It holds only what the analytics service calls, and instead of uploading an
// event it writes it as one line on standard output: the category, then the event as JSON.
using System;
using Newtonsoft.Json;

namespace Com.DeskMetrics
{
    public class DeskMetricsClient
    {
        public static DeskMetricsClient Instance { get; } = new DeskMetricsClient();

        private readonly object _lock = new object();

        public void Send(string category, object data)
        {
            string line = category + " " + JsonConvert.SerializeObject(data);
            lock (_lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
