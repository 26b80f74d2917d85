namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// Whether the beam check shows the average of the selected sample range or the latest sample.
    /// </summary>
    public enum Averaging
    {
        Disabled,
        Enabled
    }
}
