/*
 * Event data that carries the validated value whose value changed, passed to change handlers.
 */
using System;

namespace Talrarel.UI.Utilities.Validation
{
	public class ValidatedValueChangedEventArgs : EventArgs
	{
		public ValidatedValueChangedEventArgs(IValidatedValue validatedValue)
		{
			ValidatedValue = validatedValue;
		}

		public IValidatedValue ValidatedValue { get; private set; }
	}
}
