/*
 * Defines the two edges of water a survey can start from.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public enum SurveyOrigin
    {
        LeftEdgeOfWater,
        RightEdgeOfWater
    }
}
