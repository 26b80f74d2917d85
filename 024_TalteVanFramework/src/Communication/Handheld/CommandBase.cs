using System;
using System.Collections.Generic;
using System.IO;

namespace TalteVan.Framework.Communication.Handheld
{
	/// <summary>
	/// All communicator commands must inherit from this class.
	/// </summary>
	public abstract class CommandBase
	{
		#region Constructors

		/// <summary>
		/// Command and command parameters to be sent to the handheld.
		/// </summary>
		/// <param name="name">Name of the command.</param>
		protected CommandBase(string name)
		{
			Name = name;
			// Starts empty so derived commands can add their parameters in their own constructors.
			Parameters = new List<object>();
		}

		#endregion

		#region Properties

		/// <summary>The name of the command.</summary>
		public string Name { get; private set; }

		/// <summary>List of parameters for this command.</summary>
		public IList<object> Parameters { get; private set; }

		/// <summary>Whether the command completed successfully.</summary>
		public bool CompletedSuccessfully { get; internal set; }

		/// <summary>Error string, empty if no error.</summary>
		public string Error { get; internal set; }

		#endregion

		#region Methods

		/// <summary>Cancel the command.</summary>
		public virtual void Cancel()
		{
			// Only sets the error text; CompletedSuccessfully is not changed here.
			Error = "Command canceled";
		}

		/// <summary>Called to process response fields from the handheld.</summary>
		/// <param name="responseFields">Response fields.</param>
		public virtual void ProcessResponse(string[] responseFields)
		{
			// Only an exact two-field reply whose first field is ERROR, in any case, counts as a
			// device error; other replies pass through for derived classes to handle.
			if (responseFields.Length == 2 && responseFields[0].Equals("ERROR", StringComparison.OrdinalIgnoreCase))
			{
				// Derived overrides call this first, so an error reply throws before they parse
				// any fields.
				throw new IOException("COMMAND ERROR:" + responseFields[1]);
			}
		}

		#endregion
	}
}
