/*
 * Maps a stationary setup and its stations onto the calculation-side RiverUserSetup and
 * LegacyStationSetup types. Each call builds fresh objects, converting enum settings through the
 * ToCalculations extensions and copying the remaining values.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using Station = TalteVan.Framework.Data.Stationary.Station;
using StationType = TalteVan.Framework.Data.Stationary.StationType;
using VelocityMethod = TalteVan.Framework.Data.Stationary.VelocityMethod;

namespace TalteVan.Framework.Calculations
{
	/// <summary>
	/// Helper for single station calculation
	/// </summary>
	public static class StationarySingleStationCalculationsHelper
	{
		public static RiverUserSetup GetUserSetupFromStationarySetup(StationarySetup stationarySetup)
		{
			// VelocityReference is filled from the same TrackReference value as TrackReference.
			// AvgInterval starts at 1000, and the recalculation helper overwrites it with each
			// station's own averaging interval before processing.
			return new RiverUserSetup
			{
				TrackReference = stationarySetup.SystemConfiguration.TrackReference.ToCalculationsType(),
				VelocityReference = stationarySetup.SystemConfiguration.TrackReference.ToCalculationsType(),
				DepthReference = stationarySetup.SystemConfiguration.DepthReference.ToCalculationsType(),
				TransectAzimuth = stationarySetup.SystemConfiguration.TaglineAzimuth,
				StationaryDischargeMethod = stationarySetup.SystemConfiguration.DischargeMethod.ToCalculationsDischargeMethod(),

				RiverScreen = new RiverScreen(true, 1.0f, double.NaN, double.NaN),

				Salinity = stationarySetup.SystemConfiguration.Salinity,
				TemperatureOverride = stationarySetup.SystemConfiguration.TemperatureOverride,
				SoundSpeedOverride = stationarySetup.SystemConfiguration.SoundSpeedOverride,
				HeadingSource = stationarySetup.SystemConfiguration.HeadingSource.ToCalculationsType(),
				AvgInterval = 1000
			};
		}

		public static LegacyStationSetup LegacyStationSetupFromStation(Station station)
		{
			// Any station whose type is not Ice stays OpenWater.
			var surfaceType = LegacyStationSetup.SurfaceConditionType.OpenWater;
			// An Ice station becomes IceAndSlush only when a slush depth is given, the ice depth
			// is nonzero and the two differ. For example, ice 0.3 with slush 0.5 gives
			// IceAndSlush, while slush NaN or slush 0.3 gives Ice.
			if (station.StationType == StationType.Ice)
			{
				if (double.IsNaN(station.WaterSurfaceToBottomOfSlush) || station.WaterSurfaceToBottomOfIce == 0 || station.WaterSurfaceToBottomOfSlush.Equals(station.WaterSurfaceToBottomOfIce))
				{
					surfaceType = LegacyStationSetup.SurfaceConditionType.Ice;
				}
				else
				{
					surfaceType = LegacyStationSetup.SurfaceConditionType.IceAndSlush;
				}
			}

			// Step always starts at StartEdge, and StartLocation and EndLocation begin as NaN.
			// Sample count, id and number are fixed values, and StationInvalidSamples starts at
			// zero so the helper can compare the count before and after processing each sample.
			return new LegacyStationSetup
			{
				Active = station.UseStation,
				IsEdge = station.StationType.IsBank(),
				Step = LegacyStationSetup.StepType.StartEdge,
				MidLocation = station.Location,
				SensorDepth = station.TransducerDepth,
				SurfaceType = surfaceType,
				IceDepth = station.WaterSurfaceToBottomOfIce,
				SlushDepth = station.WaterSurfaceToBottomOfSlush,
				IceThickness = station.IceThickness,
				UserWaterDepth = station.UserWaterDepth,
				VelocityCorrectionFactor = station.VelocityCorrectionFactor,
				StationAveragingInterval = station.StationAveragingInterval,
				StartLocation = double.NaN,
				EndLocation = double.NaN,
				GaugeHeight = station.GaugeHeight,
				AuxiliaryGaugeHeight = station.AuxiliaryGaugeHeight,
				GaugeHeightObservationTime = station.GaugeHeightObservationTime,
				EnableCompass = station.EnableCompass,
				IsIslandEdge = station.StationType == StationType.IslandEdge,
				ScreeningDistance = station.ScreeningDistance,
				StationSampleCount = 100,
				StationId = 0,
				StationNumber = 1,
				IsStationMeasurement = true,
				StationInvalidSamples = 0,

				UseGps = station.UseGpsForLocation,
				IsMagnitudeVelocityMethodEnabled = (station.VelocityMethod == VelocityMethod.Magnitude),
				FlowAngleCorrection = station.FlowAngleCorrection
			};
		}
	}
}
