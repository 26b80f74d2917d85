/*
 * Builds a RUN request for one path. ResultDone is true when the single reply field reads DONE in
 * any letter case. Any other field count throws IOException.
 */
using System;
using System.IO;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
    public class RunCommand : CommandBase
    {
        public bool ResultDone { get; private set; }

        public RunCommand(string path)
            : base("RUN")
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
