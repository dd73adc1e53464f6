/*
 * Forwards each analytics event, with its category, to the shared DeskMetricsClient instance.
 */
using Com.DeskMetrics;
using Newtonsoft.Json;

namespace GarvoNor
{
    public static class MyDeskMetricsClient
    {
        static DeskMetricsClient dma = DeskMetricsClient.Instance;

        public static void Send(string Category, object Event)
        {
            dma.Send(Category, Event);
        }
    }
}
