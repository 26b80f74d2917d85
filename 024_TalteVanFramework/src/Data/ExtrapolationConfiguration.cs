/*
 * Immutable set of extrapolation settings: a bottom-discard profile part plus separate top and
 * bottom fits. It round-trips through a property bag by delegating each part to its own
 * serializer. CloneWithChanges builds a new instance with some parts replaced.
 */
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data
{
	[Immutable]
	public class ExtrapolationConfiguration : IPropertyBagSerializable
	{
		/// <summary>
		/// Default configuration: a fraction-type bottom discard of 0.1, with both fits set to
		/// ExtrapolationFit.Blank. The two fits share one instance, which is harmless because the
		/// fit is immutable.
		/// </summary>
		public static ExtrapolationConfiguration Blank = new ExtrapolationConfiguration(new ProfilePart(ProfilePartType.Fraction, 0.1, 0) , ExtrapolationFit.Blank , ExtrapolationFit.Blank);

		public ExtrapolationConfiguration(ProfilePart bottomDiscard , ExtrapolationFit topExtrapolation , ExtrapolationFit bottomExtrapolation)
		{
			BottomDiscard = bottomDiscard;
			TopExtrapolation = topExtrapolation;
			BottomExtrapolation = bottomExtrapolation;
		}

		public ProfilePart BottomDiscard{ get; }

		public ExtrapolationFit TopExtrapolation{ get; }

		public ExtrapolationFit BottomExtrapolation{ get; }

		#region IPropertyBagSerializable
		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();

			propertyBag.SetSerializable("BottomDiscard" , BottomDiscard);

			propertyBag.SetSerializable("TopExtrapolation" , TopExtrapolation);

			propertyBag.SetSerializable("BottomExtrapolation" , BottomExtrapolation);

			return propertyBag;
		}

		/// <summary>
		/// Each nested bag is handed to its type's static Deserialize. The keys must match those
		/// written by Serialize.
		/// </summary>
		public ExtrapolationConfiguration (PropertyBag propertyBag) : this (propertyBag.GetSerializable("BottomDiscard" , ProfilePart.Deserialize)
		                                                                    , propertyBag.GetSerializable("TopExtrapolation" , ExtrapolationFit.Deserialize)
		                                                                    , propertyBag.GetSerializable("BottomExtrapolation" , ExtrapolationFit.Deserialize)) {}

		public static ExtrapolationConfiguration Deserialize(PropertyBag propertyBag)
		{
			return new ExtrapolationConfiguration(propertyBag);
		}

		/// <summary>
		/// A null argument keeps the current value, so this method cannot clear a part to null. For
		/// example, CloneWithChanges(topExtrapolation: fit) replaces only the top fit and keeps the
		/// other two.
		/// </summary>
		public ExtrapolationConfiguration CloneWithChanges(ProfilePart bottomDiscard = null, ExtrapolationFit topExtrapolation= null, ExtrapolationFit bottomExtrapolation= null)
		{
			return new ExtrapolationConfiguration(bottomDiscard ?? BottomDiscard, topExtrapolation ?? TopExtrapolation, bottomExtrapolation ?? BottomExtrapolation);
		}
		#endregion
	}
}
