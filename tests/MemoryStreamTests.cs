/*
 * Checks that Program.MemoryStream returns a stream at position 0 holding a file's exact bytes,
 * and null for a path that no longer exists.
 */
using System.IO;
using Xunit;

namespace Png2AlphaBmp.Tests
{
    public class MemoryStreamTests
    {
        [Fact]
        public void HoldsTheWholeFileAndIsNullForAMissingOne()
        {
            string F = Path.GetTempFileName();
            byte[] Bytes = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF };
            File.WriteAllBytes(F, Bytes);

            using (MemoryStream MS = Program.MemoryStream(F))
            {
                Assert.Equal(0, MS.Position);
                Assert.Equal(Bytes, MS.ToArray());
            }
            File.Delete(F);

            // The same path is reused after deletion, so a missing file is expected to yield null
            // rather than throw.
            Assert.Null(Program.MemoryStream(F));
        }
    }
}
