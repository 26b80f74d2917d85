using System;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Stationary.TaglineAzimuth
{
    public partial class TaglineAzimuthScreenModel
    {
        private double _sumOfHeadingSines;
        private double _sumOfHeadingCosines;

        /// <summary>
        /// Shows the instrument's compass heading as it arrives. While running, the headings are
        /// averaged (as directions, so 359 and 1 average to 0), and the tagline azimuth is that
        /// average: the instrument is held along the tagline.
        /// </summary>
        public TaglineAzimuthScreenModel(C4ConnectionHolder c4ConnectionHolder) : base(Lang.Common_TaglineAzimuth)
        {
            InstrumentSamplesReader.Start(c4ConnectionHolder, () => _isDisposed, sample =>
            {
                CurrentInstrumentHeading = sample.compass.heading_deg;
                if (!IsRunning)
                    return;
                var radians = sample.compass.heading_deg * Math.PI / 180;
                _sumOfHeadingSines += Math.Sin(radians);
                _sumOfHeadingCosines += Math.Cos(radians);
                NumberOfSamples++;
                AverageInstrumentHeading = (Math.Atan2(_sumOfHeadingSines, _sumOfHeadingCosines) * 180 / Math.PI + 360) % 360;
                TaglineAzimuth = AverageInstrumentHeading;
            });
        }
    }
}
