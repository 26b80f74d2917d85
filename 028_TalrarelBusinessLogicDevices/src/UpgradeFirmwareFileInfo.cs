/*
 * Represents one firmware image and reads its version and target board generation from a file name
 * of the form IQ_<number>.yfw, optionally with an -I-6 or -I-7 suffix before the extension.
 * ParseFirmwareFile loads either a single .yfw file or every matching .yfw entry of a .yfz zip
 * archive and builds one object per image. It then drops images meant for the other board
 * generation and orders the rest. It throws IOException for an unrecognized file name, an archive
 * without usable entries, a truncated entry, or when no image fits the board.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Talrarel.Globals.Localization;

namespace Talrarel.BusinessLogic.Devices
{
    public class UpgradeFirmwareFileInfo
    {
        public UpgradeFirmwareFileInfo(string fileName, byte[] fileData)
        {
            // Only the stored name is stripped of any directory and upper-cased; the parsing below
            // works on the argument as given.
            FileName = Path.GetFileName(fileName).ToUpperInvariant();
            FileData = fileData;
            // These defaults are kept if parsing stops early: version -1 and an Unknown board.
            FileVersion = -1;

            InstrumentBoardVersion = InstrumentBoardVersion.Unknown;

            // File names should be like: IQ_1309.yfw  or IQ_1309-I-7.yfw
            if (!fileName.StartsWith("IQ_", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            fileName = fileName.Substring("IQ_".Length);
            if (!fileName.EndsWith(".yfw", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Trace for IQ_1309-I-7.yfw: removing the prefix and extension leaves 1309-I-7, and
            // the suffix then sets I7 and leaves 1309 to parse.
            fileName = fileName.Substring(0, fileName.Length - ".yfw".Length);

            if (fileName.EndsWith("-I-6", StringComparison.OrdinalIgnoreCase))
            {
                InstrumentBoardVersion = InstrumentBoardVersion.I6AndEarlier;
                fileName = fileName.Substring(0, fileName.Length - "-I-6".Length);
            }
            else if (fileName.EndsWith("-I-7", StringComparison.OrdinalIgnoreCase))
            {
                InstrumentBoardVersion = InstrumentBoardVersion.I7;
                fileName = fileName.Substring(0, fileName.Length - "-I-7".Length);
            }

            int fileVersion;
            if (int.TryParse(fileName, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out fileVersion))
            {
                // Versions outside 1 to 9998, or text that does not parse, leave FileVersion at
                // -1.
                if (fileVersion > 0 && fileVersion < 9999)
                {
                    FileVersion = fileVersion;

                    //all files from before split have this version, so this is quite a useful heuristic:
                    if (InstrumentBoardVersion == InstrumentBoardVersion.Unknown)
                    {
                        // The board is inferred only for an unsuffixed name: IQ_1309.yfw becomes
                        // I6AndEarlier, while IQ_3300.yfw stays Unknown.
                        if (FileVersion < 3250)
                        {
                            InstrumentBoardVersion = InstrumentBoardVersion.I6AndEarlier;
                        }
                    }
                }
            }
        }

        public string FileName { get; private set; }
        public int FileVersion { get; private set; }
        public InstrumentBoardVersion InstrumentBoardVersion { get; private set; }
        public byte[] FileData { get; private set; }

        public override string ToString()
        {
            return FileName + "(" + FileVersion + ", " + InstrumentBoardVersion + ")";
        }

        public static UpgradeFirmwareFileInfo[] ParseFirmwareFile(string firmwareFilePath, InstrumentBoardVersion instrumentBoardVersion)
        {
            var files = new List<UpgradeFirmwareFileInfo>();

            //YFW file:
            if (Path.GetFileName(firmwareFilePath).ToUpperInvariant().StartsWith("IQ_".ToUpperInvariant()) &&
                firmwareFilePath.ToUpperInvariant().EndsWith(".yfw".ToUpperInvariant()))
            {
                var fileData = File.ReadAllBytes(firmwareFilePath);

                var firmwareFileName = Path.GetFileName(firmwareFilePath);

                files.Add(new UpgradeFirmwareFileInfo(firmwareFileName, fileData));
            }
            else if (Path.GetFileName(firmwareFilePath).ToUpperInvariant().StartsWith("IQ_".ToUpperInvariant()) &&
                firmwareFilePath.ToUpperInvariant().EndsWith(".yfz".ToUpperInvariant()))
            {
                //YFZ file:
                using (var stream = new ZipInputStream(File.OpenRead(firmwareFilePath)))
                {
                    ZipEntry zipEntry;
                    while ((zipEntry = stream.GetNextEntry()) != null)
                    {
                        // Entries of size 0 are skipped, but an entry of unknown (negative) size
                        // is still read; names must start with IQ_ and end with .YFW, ignoring
                        // case.
                        if (zipEntry.IsFile && !string.IsNullOrEmpty(zipEntry.Name) && zipEntry.Size != 0 &&
                            zipEntry.Name.ToUpperInvariant().StartsWith("IQ_".ToUpperInvariant()) &&
                            zipEntry.Name.ToUpperInvariant().EndsWith(".YFW"))
                        {
                            byte[] fileData;
                            using (var entryData = new MemoryStream())
                            {
                                stream.CopyTo(entryData);
                                fileData = entryData.ToArray();
                            }

                            // The whole entry is read however many chunks it arrives in; a length
                            // that differs from a known entry size is treated as a failure.
                            if (zipEntry.Size >= 0 && zipEntry.Size != fileData.Length)
                            {
                                throw new IOException(Lang.Common_ErrorReadingFile);
                            }

                            files.Add(new UpgradeFirmwareFileInfo(zipEntry.Name, fileData));
                        }
                    }
                }
            }
            else
            {
                throw new IOException("Invalid IQ firmware file name");
            }

            if (!files.Any())
            {
                throw new IOException("No firmware variants found");
            }

            // Unsuffixed images with an Unknown board survive either filter, and an Unknown board
            // version keeps every image.
            if (instrumentBoardVersion == InstrumentBoardVersion.I6AndEarlier)
            {
                files = files.Where(f => f.InstrumentBoardVersion != InstrumentBoardVersion.I7).ToList();
            }
            else if (instrumentBoardVersion == InstrumentBoardVersion.I7)
            {
                files = files.Where(f => f.InstrumentBoardVersion != InstrumentBoardVersion.I6AndEarlier).ToList();
            }

            if (!files.Any())
            {
                throw new IOException(Lang.WarningMessage_FirmwareUpgradeWrongFile);
            }

            if (files.Count > 1)
            {
                if (instrumentBoardVersion == InstrumentBoardVersion.Unknown)
                {
                    // With no known board, images are ordered alphabetically by their upper-cased
                    // file names.
                    files = files.OrderBy(f => f.FileName).ToList();
                }
                else
                {
                    // Images built for the requested board come first and Unknown ones follow;
                    // OrderBy is stable, so each group keeps its archive order.
                    files = files.OrderBy(f => f.InstrumentBoardVersion == instrumentBoardVersion ? 0 : 1).ToList();
                }
            }

            return files.ToArray();
        }
    }
}
