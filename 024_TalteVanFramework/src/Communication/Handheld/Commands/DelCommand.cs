/*
 * Builds a DEL request with one path parameter. ResultDone is true only when the single reply
 * field reads DONE in any letter case. A reply with any other number of fields throws IOException.
 */
using System;
using System.IO;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
    public class DelCommand : CommandBase
    {
        public bool ResultDone { get; private set; }

        public DelCommand(string path)
            : base("DEL")
        {
            Parameters.Add(path);
        }

        public override void ProcessResponse(string[] responseFields)
        {
            base.ProcessResponse(responseFields);

            if (responseFields.Length != 1) throw new IOException();

            ResultDone = responseFields[0].Equals("DONE", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
