/*
 * Sends PING with a computer name, by default the local machine name, and accepts only a
 * single-field "PONG" reply in any letter case.
 */
using System;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
  public class PingCommand : CommandBase
  {
    public PingCommand(string computerName = null)
      : base("PING")
    {
      // If reading the machine name throws InvalidOperationException, the command is sent without
      // parameters.
      try
      {
        Parameters.Add(computerName ?? System.Environment.MachineName);
      }
      catch (InvalidOperationException) { }
    }

    public override void ProcessResponse(string[] responseFields)
    {
      base.ProcessResponse(responseFields);

      if (responseFields.Length != 1)
        throw new System.IO.IOException("Invalid data");

      if (!responseFields[0].Equals("PONG", System.StringComparison.OrdinalIgnoreCase))
        throw new System.IO.IOException("Invalid data");
    }
  }
}
