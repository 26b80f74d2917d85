/*
 * Lists the host services that probe communication relies on: platform checks, probe power and
 * attach detection, opening and closing the RS-232 probe port, user notifications, crash-report
 * info, the diagnostics setting and the firmware path.
 */
using CALDAREX;
using CALDAREX.IO;

namespace TalteVan.Framework.Communication.Probe
{
    public interface IProbeCommunicatorPlatformDependencies
    {
        bool IsRunningOnDesktop { get; }
        bool IsLabAdv { get; }
        void CpuSpeedDriverProbeClient(bool probeOn);
        void ClosePort(ICommunicationStreamRS232 port);
        void SendSystemNotification(string message);
        void SendSystemNotification(string message, int timeout);
        void SetMostRecentProbeInfoForCrashReportingPurposes(string info);

        void ProbePowerOn();
        void ProbePowerOff();
        bool CheckProbeAttached();
        ICommunicationStreamRS232 OpenProbePort();
        bool GetEnableDiagnostics();
        string GetProbeFirmwarePath();
    }
}
