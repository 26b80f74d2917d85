/*
 * Defines two device commands built on CommandBase, each calling the base response handler before
 * its own parsing. MKDIR sends one path and sets ResultDone from a single DONE field. DIR sends a
 * folder, optionally followed by a start index and then a maximum count, chained through its
 * constructors. Its reply is a "DIR:start/returned/total" header followed by one field per item,
 * and each item field is parsed into a DeviceFolderItemInfo.
 */
using System;
using System.Globalization;
using System.IO;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
    public class MakeDirCommand : CommandBase
    {
        //out
        public MakeDirCommand(string path) : base ("MKDIR")
        {
            Parameters.Add(path);
        }
        //in
        public bool ResultDone { get; private set; }
        public override void ProcessResponse(string[] responseFields)
        {
            base.ProcessResponse(responseFields);

            if (responseFields.Length != 1) throw new IOException();

            ResultDone = responseFields[0].Equals("DONE", StringComparison.InvariantCultureIgnoreCase);
        }
    }

    public class DirCommand : CommandBase
    {
        //in
        public int ResultStartIndex { get; private set; }
        public int ResultNumberFilesReturned { get; private set; }
        public int ResultTotalFilesInFolder { get; private set; }
        public System.Collections.ObjectModel.ReadOnlyCollection<Data.DeviceFolderItemInfo>
            ResultFiles { get; private set; }
        //out
        public DirCommand(string directory)
            : base("DIR")
        {
            Parameters.Add(directory);
        }
        public DirCommand(string directory, int startIndex)
            : this(directory)
        {
            Parameters.Add(startIndex);
        }
        public DirCommand(string directory, int startIndex, int maxCount)
            : this(directory, startIndex)
        {
            Parameters.Add(maxCount);
        }
        public override void ProcessResponse(string[] responseFields)
        {
            base.ProcessResponse(responseFields);

            // An empty reply returns before any result is set, leaving the counts at zero and
            // ResultFiles null.
            if (responseFields.Length == 0) return; //empty folder.

            if (!responseFields[0].StartsWith("DIR:")) throw new IOException();

            // A header of "DIR:0/2/5" gives start 0, returned 2 and total 5. Any other number of
            // '/' parts throws.
            string[] firstResultHeaderFields = responseFields[0].Substring("DIR:".Length).Split(new char[] { '/' });
            if (firstResultHeaderFields.Length != 3) throw new IOException();

            ResultStartIndex = Int32.Parse(firstResultHeaderFields[0], NumberFormatInfo.InvariantInfo);
            ResultNumberFilesReturned = Int32.Parse(firstResultHeaderFields[1], NumberFormatInfo.InvariantInfo);
            ResultTotalFilesInFolder = Int32.Parse(firstResultHeaderFields[2], NumberFormatInfo.InvariantInfo);
            // Every field after the header becomes one item. A field without exactly three '|'
            // parts throws ArgumentException from the item constructor.
            ResultFiles = new System.Collections.ObjectModel.ReadOnlyCollection<Data.DeviceFolderItemInfo>(
                    System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Skip(responseFields, 1),
                        f => new Data.DeviceFolderItemInfo(f))));
            // The header's returned count must equal the number of item fields. For the header
            // "0/2/5", the reply needs exactly two item fields.
            if (ResultFiles.Count != ResultNumberFilesReturned) throw new IOException();
        }
    }
}
