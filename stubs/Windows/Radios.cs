// Stand-in for the Windows Runtime radio API (Windows.Devices.Radios). Radios are an operating
// system feature that only Windows offers; here the system reports none, so the RSQ program
// says that no Bluetooth adapter is present.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Devices.Radios
{
    public enum RadioKind
    {
        Other,
        WiFi,
        MobileBroadband,
        Bluetooth,
        FM
    }

    public enum RadioState
    {
        Unknown,
        On,
        Off,
        Disabled
    }

    public enum RadioAccessStatus
    {
        Unspecified,
        Allowed,
        DeniedByUser,
        DeniedBySystem
    }

    public sealed class Radio
    {
        private Radio()
        {
        }

        public static Task<IReadOnlyList<Radio>> GetRadiosAsync() => Task.FromResult<IReadOnlyList<Radio>>(new Radio[0]);

        public RadioKind Kind { get; private set; }

        public RadioState State { get; private set; }

        public Task<RadioAccessStatus> SetStateAsync(RadioState value) => Task.FromResult(RadioAccessStatus.DeniedBySystem);
    }
}
