using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalreTix.Tests
{
    /// <summary>
    /// Collects what the DeskMetrics stand-in prints while an action runs: one line per event,
    /// the category and then the event as JSON.
    /// </summary>
    internal static class SentEvents
    {
        public static List<KeyValuePair<string, JObject>> During(Action action)
        {
            var writer = new StringWriter();
            var original = Console.Out;
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString()
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.TrimEnd('\r'))
                .Where(line => line.Contains(" {"))
                .Select(line => new KeyValuePair<string, JObject>(line.Substring(0, line.IndexOf(' ')), JObject.Parse(line.Substring(line.IndexOf(' ') + 1))))
                .ToList();
        }
    }
}
