/*
 * Sends INFO and copies the first six reply fields, in fixed order, into an InfoCommandResult; any
 * extra fields are ignored.
 */
namespace TalteVan.Framework.Communication.Handheld.Commands
{
  public class InfoCommand : CommandBase
  {
    public InfoCommandResult Result { get; private set; }

    public InfoCommand()
      : base("INFO")
    {
    }

    public override void ProcessResponse(string[] responseFields)
    {
      base.ProcessResponse(responseFields);

      if (responseFields.Length < 6)
        throw new System.IO.IOException("Invalid data");

      var powerLevel = responseFields[0];
      // Only this field is parsed, with the invariant culture, so a non-integer raises a
      // FormatException rather than the IOException used for short replies.
      var controlVersion = int.Parse(responseFields[1], System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo);
      var model = responseFields[2];
      var serialNumber = responseFields[3];
      var softwareVersion = responseFields[4];
      var revisionDate = responseFields[5];
      Result = new InfoCommandResult(powerLevel, model, serialNumber, controlVersion, softwareVersion, revisionDate);
    }
  }
}
