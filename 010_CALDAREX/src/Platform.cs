namespace CALDAREX
{
	using IO;

	public static class Platform
	{
		/// <summary>
		/// Sets the port provider of this platform, the one on System.IO.Ports.
		/// </summary>
		public static void Init()
		{
			PortProvider = new SerialPortProvider();
		}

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
