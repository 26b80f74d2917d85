namespace Talrarel.UI.Utilities.Validation
{
	/// <summary>
	/// A value edited as text, with its validation state.
	/// </summary>
	public interface IValidatedValue
	{
		string Text { get; set; }

		bool IsValid { get; }

		string ErrorMessage { get; }
	}
}
