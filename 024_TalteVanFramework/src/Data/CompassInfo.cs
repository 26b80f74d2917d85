/*
 * Holds compass orientation and a 3×3 alignment matrix, kept both as a flat list of nine doubles
 * and as a two-dimensional array. The matrix comes either from an ADCP session's raw sensor
 * configuration or from a property bag. Every constructor funnels into the first one, which fills
 * the 2D array row by row from the flat list. Serialization stores only the flat list, and the 2D
 * form is rebuilt on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data
{
	public class CompassInfo : IPropertyBagSerializable
	{
		/// <summary>
		/// The list is wrapped, not copied. Index i goes to row i/3, column i%3, so index 5 lands
		/// at [1,2]. More than nine entries overflow the 3×3 array; fewer leave zeros.
		/// </summary>
		public CompassInfo (int systemOrientation , int compassOrientation , IList< double > alignmentMatrix)
		{
			SystemOrientation = systemOrientation;
			CompassOrientation = compassOrientation;

			AlignmentMatrix = new ReadOnlyCollection< double >(alignmentMatrix);

			for (var i = 0; i < AlignmentMatrix.Count; i ++)
				_alignmentMatrix2D[i/3,i%3] = AlignmentMatrix[i];
		}

		/// <summary>
		/// Reads the orientation from SensorConfiguration/Setup/userSetup. Compass orientation is
		/// always 0 on this path. Matrix entries are read under the keys "0" to "8", formatted with
		/// invariant culture.
		/// </summary>
		public CompassInfo (AdcpSessionInfo sessionInfo) : this(sessionInfo.RawData.GetPropertyBag("SensorConfiguration")
		                                                                     .GetPropertyBag("Setup")
		                                                                     .GetPropertyBag("userSetup")
		                                                                     .GetInt("sensorOrientation")
		                                                                     , 0
		                                                                     , new ReadOnlyCollection <double>(new[] {sessionInfo.RawData.GetPropertyBag("SensorConfiguration").GetPropertyBag("Info").GetPropertyBag("compassInfo").GetPropertyBag("alignmentMatrix")}.SelectMany(pb => Enumerable.Range(0, 9).Select(ix => pb.GetDouble(ix.ToString(NumberFormatInfo.InvariantInfo)))).ToArray())) {}

		public int SystemOrientation{ get; }

		public int CompassOrientation{ get; }

		public ReadOnlyCollection <double> AlignmentMatrix{ get; }

		/// <summary>
		/// Returns the same array instance on every call rather than a new one.
		/// </summary>
		public double[,] GetAlignmentMatrix2D()
		{
			return _alignmentMatrix2D;
		}

		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();

			propertyBag.SetInt("SystemOrientation", SystemOrientation);

			propertyBag.SetInt("CompassOrientation", CompassOrientation);

			propertyBag.SetDoubleArray("AlignmentMatrix", AlignmentMatrix);

			return propertyBag;
		}

		public CompassInfo (PropertyBag propertyBag) : this(propertyBag.GetInt("SystemOrientation") , propertyBag.GetInt("CompassOrientation") , propertyBag.GetDoubleArray("AlignmentMatrix"))
		{
		}

		public static CompassInfo Deserialize (PropertyBag propertyBag)
		{
			return new CompassInfo(propertyBag);
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this array already exists when
		/// the constructor loop writes into it.
		/// </summary>
		private readonly double[ , ] _alignmentMatrix2D = new double[3 , 3];
	}
}
