using Components3;

namespace Taltevan.C3.Export
{
    /// <summary>
    /// Exports data sessions to MATLAB files, reporting through its status handler.
    /// </summary>
    public class MatlabExporter
    {
        public IStatusHandler StatusHandler { get; set; }
    }
}
