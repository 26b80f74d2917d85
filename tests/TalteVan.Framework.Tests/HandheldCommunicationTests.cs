/*
 * Connects the PC-side HandheldCommunicator to a handheld-side DesktopCommunicator through
 * NullModem, all in one process, with HandheldData's temporary handheld root as the handheld's
 * storage. Run processes a command and asserts it succeeded. The tests then check the handheld's
 * folders: a data file is listed and downloaded in segments, a two-part upload becomes a template,
 * a language file is stored, and bad paths and missing files are refused. The constructor must run
 * the static setup and create the main folders before it builds the two communicators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CALDAREX.IO;
using TalteVan.Framework.Communication.Desktop;
using TalteVan.Framework.Communication.Handheld;
using TalteVan.Framework.Communication.Handheld.Commands;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    /// <summary>
    /// The PC program's communicator talking to the handheld's desktop communicator over an
    /// in-memory serial line.
    /// </summary>
    public class HandheldCommunicationTests : IDisposable
    {
        /// <summary>
        /// The line between them: what the PC writes reaches the handheld's port at once and is
        /// served there; the handheld's answers wait for the PC to read them.
        /// </summary>
        private sealed class NullModem : Stream, ICommunicationStreamRS232
        {
            /// <summary>
            /// There is one byte queue per direction, each locked on itself; _toPc is also the
            /// monitor that Read waits on and WriteBuffer pulses.
            /// </summary>
            private readonly List<byte> _toHandheld = new List<byte>(), _toPc = new List<byte>();
            /// <summary>
            /// Must be set before the first Write, because every PC write is handed straight to the
            /// handheld.
            /// </summary>
            public DesktopCommunicator Handheld;

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (_toHandheld)
                    _toHandheld.AddRange(buffer.Skip(offset).Take(count));
                // DataReceived is called after the lock is released and on the writer's thread, so
                // the handheld's reads through ReadBuffer can take the same lock.
                Handheld.DataReceived();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (_toPc)
                {
                    // Monitor.Wait releases the lock for up to 100 ms, until WriteBuffer pulses.
                    // If nothing arrives in that time, the count below becomes 0 and Read returns
                    // 0.
                    if (_toPc.Count == 0)
                        Monitor.Wait(_toPc, 100);
                    // Returns fewer bytes than asked when fewer are queued.
                    count = Math.Min(count, _toPc.Count);
                    _toPc.CopyTo(0, buffer, offset, count);
                    _toPc.RemoveRange(0, count);
                    return count;
                }
            }

            /// <summary>
            /// Queues the handheld's answers for the PC; PulseAll wakes a Read that is waiting on
            /// an empty queue.
            /// </summary>
            public void WriteBuffer(byte[] buffer, int offset, int count)
            {
                lock (_toPc)
                {
                    _toPc.AddRange(buffer.Skip(offset).Take(count));
                    Monitor.PulseAll(_toPc);
                }
            }

            /// <summary>
            /// Takes what the PC has written so far, up to count bytes, without waiting.
            /// </summary>
            public int ReadBuffer(byte[] buffer, int offset, int count)
            {
                lock (_toHandheld)
                {
                    count = Math.Min(count, _toHandheld.Count);
                    _toHandheld.CopyTo(0, buffer, offset, count);
                    _toHandheld.RemoveRange(0, count);
                    return count;
                }
            }

            public int ReadNow(byte[] buffer, int offset, int count) => ReadBuffer(buffer, offset, count);
            public int BytesInReadBuffer { get { lock (_toHandheld) return _toHandheld.Count; } }
            public int BytesInWriteBuffer => 0;
            public void ClearReadBuffer() { lock (_toHandheld) _toHandheld.Clear(); }
            public void FlushWriteBuffer() { }
            /// <summary>
            /// Answers at once from what is already queued and ignores the timeout.
            /// </summary>
            public bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs) => BytesInReadBuffer >= nBytesToWaitFor;
            public void ClearWriteBuffer() { }
            public int ReceivedByteCount => 0;
            public int TransmittedByteCount => 0;
            public void SetBreak(bool set) { }
            public int BaudRate { get; set; } = 115200;
            public void SetCommOptions(Parity parity, int dataBits, int stopBits) { }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }

        /// <summary>
        /// The PC side of the line, disposed in Dispose.
        /// </summary>
        private readonly HandheldCommunicator _pc;
        // Read only once Initialize has rooted the handheld's folders: Mono sets up GlobalPaths
        // when it compiles a method that reads its fields.
        private static string DataFiles => GlobalPaths.RootDataFolder + "/DataFiles";

        public HandheldCommunicationTests()
        {
            // The empty Initialize call forces HandheldData's static constructor to run, which
            // sets the temporary root, before the folders are created.
            Initialize();
            GlobalPaths.CreateMainFolders();
            var line = new NullModem();
            // The line and the handheld refer to each other: the handheld reads and answers
            // through the line, and the line forwards every PC write to the handheld.
            line.Handheld = new DesktopCommunicator(line);
            // The same NullModem serves as both streams.
            _pc = new HandheldCommunicator(line, line, null);
        }

        public void Dispose()
        {
            _pc.Dispose();
        }

        /// <summary>
        /// Returns the command so its results can be read; if it fails, the assert message is
        /// command.Error.
        /// </summary>
        private T Run<T>(T command) where T : CommandBase
        {
            _pc.ProcessCommand(command);
            Assert.True(command.CompletedSuccessfully, command.Error);
            return command;
        }

        [Fact]
        public void DataFileIsListedAndDownloadedFromTheHandheld()
        {
            // The Guid keeps this file apart from others in the handheld root, which all tests
            // share.
            var name = "Creek-" + Guid.NewGuid().ToString("N") + ".ft";
            DataFileComplete.Create(DataFiles + "/" + name, ComputedSection(), DetailsOf, bc => null);

            var dir = Run(new DirCommand("FT_Data/DataFiles"));
            var entry = dir.ResultFiles.Single(f => f.Name == name);
            var size = new FileInfo(DataFiles + "/" + name).Length;
            Assert.Equal(size, entry.Size);
            Assert.False(entry.IsDirectory);

            // Files come in segments of at most 11850 bytes.
            var download = new List<byte>();
            // Each GetCommand asks from the current offset and returns the next segment, along
            // with the whole file's size, until the whole file has arrived.
            while (download.Count < size)
            {
                var get = Run(new GetCommand("FT_Data/DataFiles/" + name, download.Count));
                Assert.Equal(size, get.ResultFileSize);
                download.AddRange(get.ResultData);
            }
            // The download is written to a temporary file because DataFileComplete reads from a
            // path; the finally block removes it even if the read fails.
            var copy = Path.Combine(Path.GetTempPath(), name);
            try
            {
                File.WriteAllBytes(copy, download.ToArray());
                Assert.Equal(5, new DataFileComplete(copy).GetDataFile().Stations.Count);
            }
            finally
            {
                File.Delete(copy);
            }
        }

        [Fact]
        public void UploadedTemplateBecomesAHandheldTemplate()
        {
            var template = NewFile(DischargeEquation.MeanSection);
            template.Properties.SiteName = "Ford";
            var data = Encoding.UTF8.GetBytes(template.Serialize().ToString());
            var name = "Ford " + Guid.NewGuid().ToString("N");

            // The first part sends bytes 0 to 99 with the total length; the upload is not done
            // until the offset plus the part reaches that length.
            var first = Run(new PutCommand(name + ".ft_template", 0, data.Length, data.Take(100).ToArray()));
            Assert.False(first.ResultDone);
            var last = Run(new PutCommand(name + ".ft_template", 100, data.Length, data.Skip(100).ToArray()));
            Assert.True(last.ResultDone);

            Assert.Contains(name, ConfigurationTemplatesManager.GetExistingTemplates(DataCollectionMode.Discharge, false));
            Assert.Equal("Ford", ConfigurationTemplatesManager.Load(DataCollectionMode.Discharge, name).Properties.SiteName);
            // The template is deleted so the shared handheld root is left without it.
            ConfigurationTemplatesManager.DeleteTemplate(DataCollectionMode.Discharge, name);
        }

        [Fact]
        public void UploadedLanguageFileIsStoredAsACustomLanguage()
        {
            // A fresh handheld has no custom languages folder yet.
            if (Directory.Exists(LangOperations.CustomLanguagesFolder))
                Directory.Delete(LangOperations.CustomLanguagesFolder, true);
            var data = Encoding.UTF8.GetBytes("CultureName,fr\r\nUnits_Length_Foot,Pied\r\n");

            // The upload creates the custom languages folder and stores the bytes unchanged.
            Assert.True(Run(new PutCommand("Francais.lang", 0, data.Length, data)).ResultDone);

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(LangOperations.CustomLanguagesFolder, "Francais.lang")));
        }

        [Fact]
        public void HandheldRefusesPathsOutsideItsDataAndMissingFiles()
        {
            // The ".." path climbs out of the handheld's data folder, so the handheld refuses it,
            // as it does the missing file below.
            var outside = new DirCommand("../FlashDisk");
            _pc.ProcessCommand(outside);
            Assert.False(outside.CompletedSuccessfully);
            Assert.EndsWith("Invalid path", outside.Error);
            var missing = new GetCommand("FT_Data/DataFiles/none.ft");
            _pc.ProcessCommand(missing);
            Assert.EndsWith("Invalid file", missing.Error);
            // The line still works, and the handheld said who it is when the PC connected.
            Run(new DirCommand("FT_Data"));
            // SpinUntil polls for up to 5000 ms until the PC side has received the handheld's
            // device info.
            Assert.True(SpinWait.SpinUntil(() => _pc.DeviceInfo != null, 5000));
            Assert.True(_pc.DeviceInfo.IsFlowTracker2ApplicationOrLoader);
            Assert.Equal(DeviceStatus.Ready, _pc.DeviceStatus);
        }
    }
}
