/*
 * String constants naming three log levels, whose text can hold spaces, as in "Warnings and
 * Errors".
 */
namespace myPortalSmartAddin.Logging
{
    internal static class LogLevels
    {
        public const string LogEverything = "Everything";
        public const string LogNormal = "Normal";
        public const string LogWarningsAndErrors = "Warnings and Errors";
    }
}
