/*
 * Builds a YcpMaster, a YssMaster on top of it and a YssDataSampler on top of that, and Connect
 * checks that the connected instrument is an ADV.
 */
using System.Threading;

using CALDAREX.Peldetro;
using CALDAREX.Ycp;
using CALDAREX.Ydf;
using CALDAREX.Yss;
using CALDAREX.Ydff;
using CALDAREX.IO;
using CALDAREX.SessionModel;

namespace CALDAREX.Systems.Adv
{
	public class AdvRealtimeSession
	{

		YcpMaster ycp;
		YssMaster yss;
		YcpSystemInfo systemInfo;
		YssDataSampler sampler;

		public AdvRealtimeSession()
		{
			this.ycp = new YcpMaster();
			this.yss = new YssMaster(ycp);
			this.sampler = new YssDataSampler(yss);
		}

		public void Connect(ICommunicationStream port, WaitHandle abortEvent)
		{
			ycp.Stream = port;

			// This call must come after Stream is set, because the system info is read over that
			// port. Any type other than ADV throws NotSupported, and systemInfo still holds the
			// rejected reply.
			systemInfo = ycp.GetSystemInfo(3000, abortEvent);
			if (systemInfo.InstrumentType != "ADV")
			{
				throw new C4Exception(ErrorCode.NotSupported, "ADV not found.");
			}
		}
	}
}
