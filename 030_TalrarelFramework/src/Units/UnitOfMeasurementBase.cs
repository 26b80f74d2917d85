/*
 * Holds the state every concrete unit shares and builds the rest on the two abstract conversions.
 * The nullable overloads pass null through. Display decimal places and minimum graph span are
 * derived from the base unit when the constructor received null. They are computed on first read
 * and cached in the nullable fields, so MeasurementType and its BaseUnit must be set by then.
 */
#region

using System;

#endregion

namespace Talrarel.Framework.Units
{
	/// <summary>
	/// An abstract representation of a concrete unit.
	/// </summary>
	internal abstract class UnitOfMeasurementBase : IUnitOfMeasurement
	{
		/// <summary>
		/// Null means the value is not yet derived; the getter fills it once, and later reads
		/// return the cached value.
		/// </summary>
		private int? _displayDecimalPlaces;
		private double? _displayMinimumGraphSpan;

		protected UnitOfMeasurementBase(IMeasurementType measurementType, string name, string abbreviation, string conversionString, int? iqUnitId, int? displayDecimalPlaces,
		                                double? displayMinimumGraphSpan)
		{
			MeasurementType = measurementType;
			Name = name;
			Abbreviation = abbreviation;
			ConversionString = conversionString;
			IqUnitId = iqUnitId;
			_displayDecimalPlaces = displayDecimalPlaces;
			_displayMinimumGraphSpan = displayMinimumGraphSpan;
		}

		public string Name { get; private set; }
		public string Abbreviation { get; private set; }
		public string ConversionString { get; set; }
		public IMeasurementType MeasurementType { get; private set; }
		public int? IqUnitId { get; private set; }

		public int DisplayDecimalPlaces
		{
			get
			{
				// Measures this unit's size of one base unit, ConvertFromBaseUnit(1) minus
				// ConvertFromBaseUnit(0), so offsets cancel and larger scales need more decimals.
				// A negative result is clamped to 0; for pascal, ceil(2 - 4) = -2 becomes 0.
				if (!_displayDecimalPlaces.HasValue)
				{
					// ReSharper disable PossibleInvalidOperationException
					// this equals baseUnit's display decimal places adjusted by the scale of this unit
					_displayDecimalPlaces = (int)Math.Ceiling(MeasurementType.BaseUnit.DisplayDecimalPlaces - Math.Log10(ConvertFromBaseUnit(1) - ConvertFromBaseUnit(0)));
					// ReSharper restore PossibleInvalidOperationException
					if (_displayDecimalPlaces < 0 && _displayDecimalPlaces.HasValue)
						_displayDecimalPlaces = 0;
				}

				return _displayDecimalPlaces.Value;
			}
		}

		public double DisplayMinimumGraphSpan
		{
			get
			{
				// Maps the base unit's span into this unit and subtracts the image of zero so an
				// offset does not count; for Fahrenheit, 10 * 1.8 + 32 - 32 = 18.
				if (!_displayMinimumGraphSpan.HasValue)
				{
					// ReSharper disable PossibleInvalidOperationException
					_displayMinimumGraphSpan = ConvertFromBaseUnit(MeasurementType.BaseUnit.DisplayMinimumGraphSpan) - ConvertFromBaseUnit(0);
					// ReSharper restore PossibleInvalidOperationException
				}

				return _displayMinimumGraphSpan.Value;
			}
		}

		public override string ToString()
		{
			return Name + " (" + Abbreviation + ")";
		}

		public abstract double ConvertFromBaseUnit(double value);
		public abstract double ConvertToBaseUnit(double value);

		/// <summary>
		/// Returns null for null input; otherwise it calls the abstract overload that the subclass
		/// implements.
		/// </summary>
		public double? ConvertFromBaseUnit(double? value)
		{
			if (value.HasValue)
				return ConvertFromBaseUnit(value.Value);
			return null;
		}

		public double? ConvertToBaseUnit(double? value)
		{
			if (value.HasValue)
				return ConvertToBaseUnit(value.Value);
			return null;
		}
	}
}
