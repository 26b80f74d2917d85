using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.Validation;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollection.Discharge.SupplementalData
{
	/// <summary>
	/// A set of validation definitions for supplemental data record
	/// </summary>
	public static class SupplementalDataRecordValidation
	{
		#region Public Fields
		/// <summary>
		/// Validation for Date
		/// </summary>
		public static DateValidation Date;

		/// <summary>
		/// Validation for Time
		/// </summary>
		public static TimeValidation Time;

		/// <summary>
		/// Validation for Gauge Height
		/// </summary>
		public static DoubleValidation GaugeHeight;

		/// <summary>
		/// Validation for Rated Discharge
		/// </summary>
		public static DoubleValidation RatedDischarge;

		/// <summary>
		/// Validation for Temperature
		/// </summary>
		public static DoubleValidation Temperature;

		/// <summary>
		/// Validation for Salinity
		/// </summary>
		public static DoubleValidation Salinity;

		/// <summary>
		/// Validation for Comment
		/// </summary>
		public static StringValidation Comment;
		#endregion

		#region Static Constructors
		static SupplementalDataRecordValidation()
		{
			// The lower bound reaches six months before the earliest acceptable current date so
			// readings taken earlier can still be entered.
			Date = new DateValidation(Lang.SS_Common_Date, false, TalteVan.Globals.GlobalConstants.MinAcceptableCurrentDate.AddMonths(-6), TalteVan.Globals.GlobalConstants.MaxAcceptableCurrentDate);
			Time = new TimeValidation(Lang.SS_Common_Time + " (" + Lang.HH_Other_UsePeriodForColumn + ")", false);
			// Ranges are given with a measurement kind (Depth, Flow, ...), so the limits are tied
			// to that unit type; the last argument sets whether the field is optional, and gauge
			// height is the only required number.
			GaugeHeight = new DoubleValidation(Lang.HH_DataCollection_SupplementalData_GaugeHeight, Measurements.Depth, -5000, 5000, false);
			RatedDischarge = new DoubleValidation(Lang.HH_DataCollection_SupplementalData_RatedDischarge, Measurements.Flow, -1000, 2000, true);
			Temperature = new DoubleValidation(Lang.SS_Measurements_Temperature, Measurements.Temperature, -5, 50, true);
			Salinity = new DoubleValidation(Lang.SS_Measurements_Salinity, Measurements.Salinity, 0, 42, true);
			// Comment is optional and limited to 255 characters.
			Comment = new StringValidation(Lang.SS_Common_Comment, true, 255);
		}
		#endregion
	}
}
