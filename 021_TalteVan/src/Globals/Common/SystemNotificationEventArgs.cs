/*
 * Carries a notification message and an expected duration in milliseconds; both are fixed at
 * construction, and the one-argument constructor sets the duration to 3000.
 */
namespace TalteVan.Globals.Common {
    using System;

    public class SystemNotificationEventArgs : EventArgs {
        public SystemNotificationEventArgs(string message)
            : this(message, 3000) {}

        public SystemNotificationEventArgs(string message, int expectedDurationMs) {
            Message = message;
            ExpectedDurationMs = expectedDurationMs;
        }

        public string Message { get; private set; }
        public int ExpectedDurationMs { get; private set; }
    }
}
