using System.Linq;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
	/// <summary>
	/// Communicator command for system commands.
	/// </summary>
	public class SystemCommand : CommandBase
	{
		/// <summary>Command response from the handheld (not always provided).</summary>
		public string Response { get; private set; }

		/// <summary>Create communicator command for system commands.</summary>
		/// <param name="parameters">Addition parameters to send with command.</param>
		public SystemCommand(params string[] parameters)
			: base("SYSCMD")
		{
			// Parameters to send
			foreach (var s in parameters)
			{
				// Parameters are sent in the order given.
				Parameters.Add(s);
			}
		}

		/// <summary>Called to process response fields from the handheld.</summary>
		/// <param name="responseFields">Response fields.</param>
		public override void ProcessResponse(string[] responseFields)
		{
			// Process base
			base.ProcessResponse(responseFields);

			// If nothing to process return empty
			if (!responseFields.Any())
			{
				// An empty reply gives an empty string rather than null, so callers can tell a
				// processed empty reply from one never received.
				Response = "";
				return;
			}

			// Otherwise create the response string
			Response = string.Join(" ", responseFields);
		}
	}
}
