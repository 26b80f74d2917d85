/*
 * Carries a notification message and how long it is expected to show, in milliseconds, defaulting
 * to 3000 when no duration is given.
 */
using System;

namespace TalteVan.Globals.Common
{
    public class SystemNotificationEventArgs : EventArgs
	{
		public SystemNotificationEventArgs(string message) : this(message, 3000)
		{
		}

		public SystemNotificationEventArgs(string message, int expectedDurationMs)
		{
			Message = message;
			ExpectedDurationMs = expectedDurationMs;
		}

		public string Message { get; private set; }

        public int ExpectedDurationMs
		{
			get; private set;
		}
	}
}
