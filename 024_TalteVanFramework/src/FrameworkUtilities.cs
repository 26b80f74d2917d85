using TalteVan.Localization;
using System;

namespace TalteVan.Framework
{
    public static class FrameworkUtilities
    {
        public static string GetUserFriendlyMessage(this Exception exception)
        {
            // An empty or whitespace message falls back to the generic error text rather than
            // showing a blank message.
            if (string.IsNullOrWhiteSpace(exception.Message))
                return Lang.Common_Error;
            else if (exception.Message.IndexOf("Ycp_ResponseTimeout", StringComparison.OrdinalIgnoreCase) >= 0)
                return Lang.Common_InstrumentCommunicationError;
            else
                return exception.Message;
        }
    }
}
