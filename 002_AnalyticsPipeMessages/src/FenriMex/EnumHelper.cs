/*
 * Two enums, each with EmptyOrError first, so an unset field of either type defaults to that
 * member (value zero).
 */
namespace FenriMex
{
    public enum GarlanixApplication
    {
        EmptyOrError,
        CalbeliaOptionsUI,
        CalbeliaAnalytics,
    }

    public enum LogLevel
    {
        EmptyOrError,
        None,
        Errors,
        Warnings,
        Information
    }
}
