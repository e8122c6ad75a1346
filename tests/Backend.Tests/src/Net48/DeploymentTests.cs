using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Alravia.Operation.Deployment;
using ProtoBuf;
using Xunit;

namespace Backend.Tests
{
    public class DeploymentTests
    {
        /// <summary>
        /// Every file is a PatchItem of size 10, so tests vary only path and hash bytes.
        /// </summary>
        static UpdateFile File(string path, params byte[] hash) =>
            new UpdateFile { Path = path, Hash = hash, Type = UpdateFile.FileType.PatchItem, Size = 10 };

        static PatchFile Patch(string path, params UpdateFile[] files) => new PatchFile
        {
            Type = UpdateFile.FileType.PatchItem, Path = path, Version = new ModuleVersion("2.1.0.7"),
            Files = new List<UpdateFile>(files), Packaging = PatchFile.PackageType.Zip | PatchFile.PackageType.Split
        };

        [Fact]
        public void ModuleVersionParsesPrintsPacksAndCompares()
        {
            var version = new ModuleVersion("1.2.3.4");
            Assert.Equal("1.2.3.4", version.ToString());
            Assert.Equal("1.2", new ModuleVersion("1.2").ToString());
            Assert.Equal("1.2.3", new ModuleVersion("1.2.3").ToString());
            Assert.Equal(0x01020304, version.Pack());
            Assert.True(new ModuleVersion(version.Pack()) == version);
            var later = new ModuleVersion("1.2.4");
            Assert.True(version < later && later > version && version != later);
            Assert.True(version.CompareTo(later) < 0);
            Assert.Equal(0, version.CompareTo(new Version(1, 2, 3, 4)));
        }

        [Fact]
        public void ModuleVersionRejectsBadTextAsArgumentException()
        {
            // Null and "1." must also surface as ArgumentException, but only the other texts'
            // message is checked.
            Assert.Throws<ArgumentException>(() => new ModuleVersion((string)null));
            Assert.Throws<ArgumentException>(() => new ModuleVersion("1."));
            // No dot, a non-number, or a part above 255 (which would not fit its byte in Pack) are
            // all rejected with the same message.
            foreach (var text in new[] { "123", "1.x", "1.256", "1.2.3.300" })
                Assert.StartsWith("Unable to parse to version", Assert.Throws<ArgumentException>(() => new ModuleVersion(text)).Message);
        }

        [Fact]
        public void ModuleVersionNullsAreEqual()
        {
            ModuleVersion first = null, second = null;
            Assert.True(first == second);
            Assert.False(first != second);
            Assert.False(first == new ModuleVersion("1.0"));
        }

        [Fact]
        public void ModuleVersionStepsSkipRevisions13_49_53BothWays()
        {
            // Incrementing skips revisions 13, 49 and 53: 12 gives 14, 48 gives 50, 52 gives 54,
            // while 100 gives 101.
            foreach (var revision in new[] { 12, 48, 52, 100 })
            {
                var start = new ModuleVersion("1.0.0." + revision);
                var up = start;
                up++;
                Assert.Equal(revision == 100 ? 101 : revision + 2, up.Revision);
                var down = up;
                // Decrementing must skip the same revisions, landing back on the start.
                down--;
                Assert.True(down == start);
            }
        }

        [Fact]
        public void PatchFileRoundTripsThroughProtobufWithItsVersionRebuilt()
        {
            var patch = Patch("app_part1.zip", File("a.dll", 1, 2, 3));
            var stream = new MemoryStream();
            Serializer.Serialize(stream, patch);
            // Rewind, or Deserialize reads from the end of the stream.
            stream.Position = 0;
            var copy = Serializer.Deserialize<PatchFile>(stream);
            // The version must come back as a full ModuleVersion, not only its text.
            Assert.Equal("2.1.0.7", copy.Version.ToString());
            Assert.Equal(2, copy.Version.Major);
            Assert.Equal(patch, copy);
            Assert.True(patch.SameContent(copy));
            // Size is a float and must survive the round trip.
            Assert.Equal(10f, copy.Files[0].Size);
        }

        [Fact]
        public void UpdateFileEqualityIgnoresSizeAndComparesHashesNatively()
        {
            var file = File("a.dll", 1, 2, 3);
            var same = File("a.dll", 1, 2, 3);
            // Size differs, yet equality and hash code must not change.
            same.Size = 99;
            Assert.Equal(file, same);
            Assert.Equal(file.GetHashCode(), same.GetHashCode());
            Assert.NotEqual(file, File("a.dll", 1, 2, 4));
            // A shorter hash is unequal even though its bytes are a prefix.
            Assert.NotEqual(file, File("a.dll", 1, 2));
            Assert.NotEqual(file, File("b.dll", 1, 2, 3));
        }

        [Fact]
        public void FormatLengthByteChoosesTheUnit()
        {
            Assert.Equal("0.50 KB", UpdateFile.FormatLengthByte(512));
            // Exactly 1 MB still prints in KB; MB is used only above 1024 KB.
            Assert.Equal("1024.00 KB", UpdateFile.FormatLengthByte(1024 * 1024));
            Assert.Equal("1.50 MB", UpdateFile.FormatLengthByte(1.5f * 1024 * 1024));
            Assert.Equal("2.00 GB", UpdateFile.FormatLengthByte(2f * 1024 * 1024 * 1024));
        }

        [Fact]
        public void PatchFilesMatchOnVersionAndContentBothWays()
        {
            var a = Patch("app_part1.zip", File("a.dll", 1), File("b.dll", 2));
            // Patch path and file order do not matter to Equals or SameContent.
            var b = Patch("other_part1.zip", File("b.dll", 2), File("a.dll", 1));
            Assert.True(a.Equals(b) && a.SameContent(b) && b.SameContent(a));

            var extra = Patch("app_part1.zip", File("a.dll", 1), File("b.dll", 2), File("c.dll", 3));
            Assert.False(a.SameContent(extra));
            Assert.False(extra.SameContent(a));
            // A different part name of the same packaging is different content.
            Assert.False(a.SameContent(Patch("app_part2.zip", File("a.dll", 1), File("b.dll", 2))));

            var whole = Patch("app.zip", File("a.dll", 1), File("b.dll", 2));
            whole.Packaging = PatchFile.PackageType.Zip;
            // Split versus whole packaging is different content.
            Assert.False(a.SameContent(whole));
            var ignored = b;
            ignored.Type = UpdateFile.FileType.Ignore;
            Assert.False(a.SameContent(ignored));
            ignored.Version = new ModuleVersion("2.1.0.8");
            Assert.False(a.Equals(ignored));
        }

        [Fact]
        public void QueueExecutorRunsNoMoreTasksAtOnceThanItsDegree()
        {
            foreach (byte degree in new byte[] { 2, 3 })
            {
                // The degree is set only when it differs from the current one.
                if (degree != QueueExecutor.DegreeOfParallelism)
                    QueueExecutor.SetDegreeOfParallelism(degree);
                int running = 0, most = 0;
                var tasks = new Task[6];
                for (int i = 0; i < tasks.Length; i++)
                    tasks[i] = QueueExecutor.StartNew(() =>
                    {
                        int now = Interlocked.Increment(ref running);
                        // Each task waits up to 2 s for the degree to be reached, so the peak
                        // equals the degree when the limit holds and exceeds it if more run at
                        // once.
                        SpinWait.SpinUntil(() => Volatile.Read(ref running) >= degree, 2000);
                        // Tasks update the peak concurrently, so the lock guards it.
                        lock (tasks) most = Math.Max(most, Volatile.Read(ref running));
                        Interlocked.Decrement(ref running);
                    });
                Task.WaitAll(tasks);
                Assert.Equal(degree, most);
            }
        }
    }
}
