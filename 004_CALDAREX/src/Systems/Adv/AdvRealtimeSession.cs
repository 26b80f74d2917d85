/*
 * Opens a live connection to an ADV instrument: the constructor chains one YcpMaster into a
 * YssMaster and a sampler, and Connect checks the reported instrument type.
 */
using CALDAREX.Ydf;
using CALDAREX.Ycp;
using CALDAREX.SessionModel;
using CALDAREX.Yss;

namespace CALDAREX.Systems.Adv
{
	public class AdvRealtimeSession
	{
		YcpMaster ycp;

		YssMaster yss;

		YssBasicDataSampler sampler;

		/// <summary>
		/// Ycp system information.
		/// </summary>
		YcpSystemInfo systemInfo;

		public AdvRealtimeSession()
		{
			this.ycp = new YcpMaster();
			this.yss = new YssMaster(ycp);
			this.sampler = new YssBasicDataSampler(yss);
		}

		public void Connect(ICommunicationStream port, CALDAREX.SessionModel.IAbortHandler abortHandler)
		{
			// Set first, since GetSystemInfo on the next line queries the device through this
			// stream.
			ycp.Stream = port;

			systemInfo = ycp.GetSystemInfo(3000, abortHandler);

			if (systemInfo.InstrumentType != "ADV") // check device
				throw new C4Exception(ErrorCode.NotSupported, "ADV not found.");
			
		}




	}
}
