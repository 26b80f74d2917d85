using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals.Persistence;
using Talrarel.Globals.Structures;

namespace Talrarel.UI.Dialogs.PlanDeploymentFileSelection
{
    /// <summary>
    /// The system configuration file a new deployment plan starts from.
    /// </summary>
    public static class PlanDeploymentTemplate
    {
        /// <summary>
        /// A new plan: the instrument options, a channel of the instrument's kind with its shape not
        /// yet entered, and defaults for everything else.
        /// </summary>
        public static PropertyBag CreatePlan(bool isEliteOptionEnabled, bool isPipeOptionEnabled)
        {
            var channelShape = new PropertyBag();
            channelShape.AddValue("ChannelType", isPipeOptionEnabled ? ChannelType.RoundPipe : ChannelType.Irregular);
            channelShape.AddValue("SurveyOrigin", SurveyOrigin.LeftEdgeOfWater);
            channelShape.AddValue("ChannelInstrumentPosition", new PositionYzz2(double.NaN, double.NaN));
            channelShape.AddValue("ChannelCustomShape", new PositionYzz2[0]);
            channelShape.AddValue("ChannelTopWidth", double.NaN);
            channelShape.AddValue("ChannelBottomWidth", double.NaN);
            channelShape.AddValue("ChannelDepth", double.NaN);
            channelShape.AddValue("ChannelPipeDiameter", double.NaN);
            channelShape.AddValue("ChannelPipeWidth", double.NaN);
            channelShape.AddValue("ChannelPipeHeight", double.NaN);
            channelShape.AddValue("AreaEquations", new PropertyBag[0]);

            var plan = new PropertyBag();
            plan.AddValue("IqType", isPipeOptionEnabled ? IqType.Pipe : IqType.OpenChannel);
            plan.AddValue("IsEliteOptionEnabled", isEliteOptionEnabled);
            plan.AddValue("IsPipeOptionEnabled", isPipeOptionEnabled);
            plan.AddValue("ChannelShapeConfiguration", channelShape);
            plan.AddValue("FlowSettingsConfiguration", new PropertyBag());
            return plan;
        }
    }
}
