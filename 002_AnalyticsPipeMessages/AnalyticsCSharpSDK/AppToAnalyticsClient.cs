using System.Diagnostics;
using System.IO.Pipes;
using System.Text;

namespace AnalyticsCSharpSDK
{
    /// <summary>
    /// Sends one JSON message to the analytics service's pipe. The name and encoding are those
    /// GarvoNor.Program and NamedPipeAppToAnalyticsService use, and each message is one write.
    /// </summary>
    public static class AppToAnalyticsClient
    {
        private static readonly string PipeName = "GarvoNor{071901A1-626B-4AA8-9DEF-9CEC1907CA5A-" + Process.GetCurrentProcess().SessionId + "}";
        private const int ConnectTimeoutMs = 500;

        public static void SendMessage(string message)
        {
            byte[] bytes = Encoding.Default.GetBytes(message);
            using (var pipeClient = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
            {
                pipeClient.Connect(ConnectTimeoutMs);
                pipeClient.Write(bytes, 0, bytes.Length);
                pipeClient.Flush();
            }
        }
    }
}
