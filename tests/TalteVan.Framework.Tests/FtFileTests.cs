/*
 * Tests the handheld .ft format through DataFileComplete, using the computed section built by
 * HandheldData. The first test writes the section with every point's details, reads it back,
 * compares the copy and recomputes it. The second signs a file with a freshly generated RSA key,
 * checks the signature at the end of the file, and expects the handheld signature check to fail
 * while the data stays readable. It also expects a zip without the data entry to be refused.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using TalteVan.Framework.Data;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    public class FtFileTests : TempFolderTest
    {
        [Fact]
        public void HandheldFileIsReadBackWithItsPointDetails()
        {
            var file = ComputedSection();
            file.Properties.Comment = "wading, low flow";
            var path = Path.Combine(Folder, "Creek.ft");
            // The third argument supplies each point's details from AllDetails; the fourth returns
            // null for every beam check.
            DataFileComplete.Create(path, file, pm => DetailsOf(pm), bc => null);

            var reader = new DataFileComplete(path);
            var copy = reader.GetDataFile();
            Assert.Equal("wading, low flow", copy.Properties.Comment);
            Assert.Equal(file.Stations.Select(s => s.Location), copy.Stations.Select(s => s.Location));
            Assert.Equal(VelocityMethod.TwoTenthsEightTenths, copy.Stations[2].VelocityMethod);
            Assert.Equal(file.Calculations.Discharge, copy.Calculations.Discharge, 12);
            foreach (var point in copy.Stations.SelectMany(s => s.PointMeasurements))
                Assert.Equal(AllDetails[point.Id].Samples.Select(s => s.Adv.Velocity.X), reader.GetPointMeasurementDetails(point).Samples.Select(s => s.Adv.Velocity.X));
            // What the file keeps is enough to compute the section again.
            CalculationsHelper.DataFileRecalculateAll(copy, true);
            Assert.Equal(file.Calculations.Discharge, copy.Calculations.Discharge, 9);
            Assert.Equal(file.Calculations.UncertaintyIve.Overall, copy.Calculations.UncertaintyIve.Overall, 9);
        }

        [Fact]
        public void OnlyTheHandheldKeyMakesTheSignatureValid()
        {
            var file = ComputedSection();
            var unsigned = Path.Combine(Folder, "unsigned.ft");
            var signed = Path.Combine(Folder, "signed.ft");
            DataFileComplete.Create(unsigned, file, pm => DetailsOf(pm), bc => null);
            // A 1024-bit key gives 128-byte signatures, which is the length the test cuts from the
            // end of the file.
            using (var otherKey = new RSACryptoServiceProvider(1024))
            {
                // This overload takes each point's details as serialized UTF-8 bytes, plus the key
                // to sign with.
                DataFileComplete.Create(signed, file, pm => Encoding.UTF8.GetBytes(DetailsOf(pm).Serialize().ToString()), bc => null, otherKey);
                // The signature is the last 128 bytes, over everything before them.
                var bytes = File.ReadAllBytes(signed);
                // The trailing bytes must verify with SHA-1 against everything before them, using
                // the same key.
                Assert.True(otherKey.VerifyData(bytes.Take(bytes.Length - 128).ToArray(), new SHA1Managed(), bytes.Skip(bytes.Length - 128).ToArray()));
            }
            Assert.False(new DataFileComplete(unsigned).CheckHandheldSignatureIsValid());
            var reader = new DataFileComplete(signed);
            // The file is signed, but not with the handheld's key, so the check fails just as it
            // does for the unsigned file.
            Assert.False(reader.CheckHandheldSignatureIsValid());
            Assert.Equal(file.Stations.Count, reader.GetDataFile().Stations.Count); // the data stays readable

            // A package without the data file is no handheld file.
            var foreign = Path.Combine(Folder, "foreign.ft");
            using (var zip = new ZipOutputStream(File.Create(foreign)))
            {
                zip.PutNextEntry(new ZipEntry("readme.txt"));
                // A single byte, so the zip entry is not empty.
                zip.Write(new byte[] { 65 }, 0, 1);
            }
            Assert.Throws<IOException>(() => new DataFileComplete(foreign));
        }
    }
}
