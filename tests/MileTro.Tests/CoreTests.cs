using System;
using System.IO;
using MileTro;
using Xunit;

namespace MileTro.Tests
{
    public class CoreTests
    {
        static CoreTests()
        {
            Environment.SetEnvironmentVariable("MILETRO_DATA_DIR", Path.Combine(Path.GetTempPath(), "miletro-tests-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void BeamKeepsWatchSecondsAndFullVideoUntilReset()
        {
            var beam = new BEAM();
            beam.resetData();
            Assert.Equal(0, beam.getAccumulatedSecs());
            Assert.Equal("None", beam.getFullVid());

            beam.saveData(beam.SECOND(), 75);
            beam.saveData(beam.FULLVID(), fullVid: "movie-one");
            Assert.Equal(75, new BEAM().getAccumulatedSecs());
            Assert.Equal("movie-one", new BEAM().getFullVid());

            beam.resetData(beam.SECOND());
            Assert.Equal(0, beam.getAccumulatedSecs());
            Assert.Equal("movie-one", beam.getFullVid());
        }
    }
}
