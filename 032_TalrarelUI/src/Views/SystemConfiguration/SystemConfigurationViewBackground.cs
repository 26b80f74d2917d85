namespace Talrarel.UI.Views.SystemConfiguration
{
    /// <summary>
    /// What the system configuration view shows behind its editors.
    /// </summary>
    public enum SystemConfigurationViewBackground
    {
        None,
        Image,
        Sketch
    }
}
