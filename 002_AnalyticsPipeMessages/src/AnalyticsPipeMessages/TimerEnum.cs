/*
 * Timer choices that Json.NET writes and reads as member names, such as "min30", instead of as
 * numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AnalyticsPipeMessages
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TimerEnum
    {
        None,
        Clock,
        min30,
        min60,
        Custom
    }
}
