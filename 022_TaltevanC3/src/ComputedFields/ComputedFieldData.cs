using Components3;



namespace Taltevan.C3.ComputedFields
{


	/// <summary>
	/// Processing options shared with the setup form. The declination is kept in radians here, and
	/// the form shows it in degrees.
	/// </summary>
	public class DataProcessingSetup
	{
		public float magneticDeclinationRad = 0.0f;
	}

	public class ComputedFieldData
	{
		private Components3.YdfField fieldInfo = null;
		private bool isBurstField = false;

		public Components3.YdfField FieldInfo
		{
			get { return fieldInfo; }
			set { fieldInfo = value; }
		}

		public string UnitName
		{
			set { unitName = value; }
			// If this object's own unit name is empty, the unit of FieldInfo is used when
			// FieldInfo is set.
			get { return unitName.Length > 0 || fieldInfo == null ? unitName : fieldInfo.UnitName; }
		}

		public string FullName
		{
			set { fullName = value; }
			get { return fullName; }
		}

		public Components3.FastArray Data
		{
			get { return data; }
		}

		public bool IsBurstField
		{
			set { isBurstField = value; }
			get { return isBurstField; }
		}

		private string unitName = "";
		private string fullName = "";
		private Components3.FastArray data = new Components3.FastArray();
	}
}
