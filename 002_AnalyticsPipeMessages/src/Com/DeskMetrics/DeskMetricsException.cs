/*
 * Defines an exception that carries only a message, which is passed straight to the base Exception
 * constructor.
 */
using System;

namespace Com.DeskMetrics
{
    public class DeskMetricsException : Exception
    {
        public DeskMetricsException(String message) : base(message)
        {

        }
    }
}
