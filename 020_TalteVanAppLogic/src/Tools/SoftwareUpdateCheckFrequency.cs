/*
 * Six check frequencies valued 0 to 5; Never is the default.
 */
namespace TalteVan.AppLogic.Tools
{
    public enum SoftwareUpdateCheckFrequency
    {
        Never,
        EveryStartup,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
