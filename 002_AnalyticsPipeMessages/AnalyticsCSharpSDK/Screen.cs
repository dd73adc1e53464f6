namespace AnalyticsCSharpSDK
{
    /// <summary>
    /// One display's size, sent with a presentation start and read back by the service as
    /// AnalyticsPipeMessages.Screen.
    /// </summary>
    public class Screen
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
