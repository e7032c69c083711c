/*
 * .NET custom date format: dotted year-month-day, 24-hour time, milliseconds.
 */
using UnityEngine;

public static class MgFormatHelper
{
    public const string utcDateTimeFormat = "yyyy.MM.dd HH:mm:ss.fff";
}
