/*
 * Reports an error event by passing the severity and message unchanged to GA_Wrapper.AddErrorEvent
 * through a private helper.
 */
namespace GameAnalyticsSDK 
{
    public static class GA_Error
    {
        /// <summary>
        /// Levels of severity for error messages.
        /// </summary>
        public enum GAErrorSeverity 
        {
            /// <summary>
            /// Numbering starts at 1, so Debug through Critical take the values 1 to 5, and 0 is
            /// not a named severity.
            /// </summary>
            GAErrorSeverityDebug = 1,
            GAErrorSeverityInfo,
            GAErrorSeverityWarning,
            GAErrorSeverityError,
            GAErrorSeverityCritical
        };

        public static void NewEvent(GAErrorSeverity severity, string message)
        {
            CreateNewEvent(severity, message);
        }

        static void CreateNewEvent(GAErrorSeverity severity, string message)
        {
            GA_Wrapper.AddErrorEvent(severity, message);
        }
    }
}
