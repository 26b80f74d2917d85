/*
 * Immutable description of one extrapolation: a method, the profile part it applies to, and a
 * coefficient. It is stored in a property bag with the method as an enum and the profile part as a
 * nested bag.
 */
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data
{
	[Immutable]
	public class ExtrapolationFit : IPropertyBagSerializable
	{
		/// <summary>
		/// Default fit uses PowerFit, a blank profile part and a coefficient of 0.1667.
		/// </summary>
		public static ExtrapolationFit Blank = new ExtrapolationFit(ExtrapolationMethod.PowerFit, ProfilePart.Blank, 0.1667);

		public ExtrapolationFit(ExtrapolationMethod method, ProfilePart profilePart, double coefficient)
		{
			Method = method;
			ProfilePart = profilePart;
			Coefficient = coefficient;
		}

		public ExtrapolationMethod Method{ get; }

		public ProfilePart ProfilePart{ get; }

		public double Coefficient{ get; }

		#region IPropertyBagSerializable
		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();

			propertyBag.SetEnum("Method", Method);

			propertyBag.SetSerializable("ProfilePart", ProfilePart);

			propertyBag.SetDouble("Coefficient", Coefficient);

			return propertyBag;
		}

		public ExtrapolationFit (PropertyBag propertyBag) : this(propertyBag.GetEnum< ExtrapolationMethod >("Method") , propertyBag.GetSerializable("ProfilePart" , ProfilePart.Deserialize) , propertyBag.GetDouble("Coefficient")) {}

		public static ExtrapolationFit Deserialize(PropertyBag propertyBag)
		{
			return new ExtrapolationFit(propertyBag);
		}

		/// <summary>
		/// Nullable parameters let a caller change one field; null keeps the existing value. For
		/// example, CloneWithChanges(coefficient: 0.2) keeps the method and profile part.
		/// </summary>
		public ExtrapolationFit CloneWithChanges(ExtrapolationMethod? method = null, ProfilePart profilePart = null, double? coefficient = null)
		{
			return new ExtrapolationFit(method ?? Method, profilePart ?? ProfilePart, coefficient ?? Coefficient);
		}
		#endregion
	}
}
