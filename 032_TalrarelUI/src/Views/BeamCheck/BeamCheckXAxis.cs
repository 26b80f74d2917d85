namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// What the beam check chart plots along its x axis.
    /// </summary>
    public enum BeamCheckXAxis
    {
        SNR,
        Amplitude
    }
}
