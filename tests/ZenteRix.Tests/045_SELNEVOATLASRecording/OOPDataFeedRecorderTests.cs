using SELNEVO.ATLAS.Recording;
using Xunit;

namespace ZenteRix.Tests.P045
{
    public class OOPDataFeedRecorderTests
    {
        /// <summary>
        /// A recorder whose end point cannot be read cannot auto record, and reports itself
        /// stopped, so a program waiting for it to stop does not wait for ever.
        /// </summary>
        [Fact]
        public void AutoRecordWithoutAnEndPointIsRefusedAndTheRecorderStops()
        {
            var recorder = Recorders.CreateOOPDataFeedRecorder();
            recorder.SetEndPoint("no end point");

            Assert.False(recorder.SetAutoRecordEnabled(true));
            Assert.Equal(RecorderState.Stopped, recorder.Status);
        }
    }
}
