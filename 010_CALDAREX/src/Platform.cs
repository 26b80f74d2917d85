namespace CALDAREX
{
	using IO;

	public static class Platform
	{
		private static IPortProvider portProvider;
		public static IPortProvider PortProvider
		{
			get
			{
				// Throws until some platform sets this provider, so callers can tell "unsupported"
				// apart from a provider that returns null.
				if (portProvider == null)
				{
					throw new C4Exception (ErrorCode.NotSupported, "Port provider not supported on this platform.");
				}

				return portProvider;
			}
			set
			{
				portProvider = value;
			}
		}
	}
}
