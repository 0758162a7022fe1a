/*
 * Tests a device's remote playback through the driver's PlaybackManager as six items run in the
 * order they are added: create a playback session, fetch recording sequences, move to a time,
 * navigate, read frames and destroy the session. The items pass state through playbackId and
 * sequences, and later items check that state and report not executed when it is missing.
 * FinalizeTestRun clears both fields before the base publishes results, so each run starts without
 * a session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Managers;

namespace DriverFrameworkTestTool
{
    internal class PlaybackTest : DeviceTest
    {
        private PlaybackManager playbackManager;
        private Guid playbackId = Guid.Empty;
        private ICollection<SequenceEntry> sequences;

        public PlaybackTest(DriverContext ctx, DriverDevice device) : base(ctx, Constants.Tests.Playback, device)
        {
            this.playbackManager = ctx.PlaybackManager;
        }

        protected override void InitializeTestRun()
        {
            base.InitializeTestRun();
            // Runs after the base, so these causes replace a connection failure: no playback
            // support gives NotAvailable, otherwise a null manager gives Fail. When neither holds,
            // the base's fallback, if any, stays.
            if (!Device.RemotePlaybackSupport)
                TestFallback = () => ResultInfo.NotAvailable("Playback not supported for device");
            else if (playbackManager == null)
                TestFallback = () => ResultInfo.Fail("PlaybackManager is null");

            // Order matters here: GetSequences needs the id from Create, MoveTo and Navigate need
            // the sequences, and Destroy comes last to end the session.
            AddTestItem("Create", TestCreatePlayback);

            AddTestItem("GetSequences", TestGetSequences);

            AddTestItem("MoveTo", TestMoveTo);

            AddTestItem("Navigate", TestNavigate);

            AddTestItem("ReadData", TestReadData);

            AddTestItem("Destroy", TestDestroy);
        }

        protected override void FinalizeTestRun()
        {
            // Reset before base.FinalizeTestRun, so the next run does not reuse a session id or
            // old sequences.
            this.playbackId = Guid.Empty;
            this.sequences = null;
            base.FinalizeTestRun();
        }

        ResultInfo TestCreatePlayback()
        {
            // Checked before creating, so a manager that only inherits Create fails without being
            // called.
            if (!IsImplemented(playbackManager.GetType(), nameof(PlaybackManager.Create)))
                return ResultInfo.Fail("Method not implemented");

            playbackId = playbackManager.Create(Device.DeviceId);
            if (!IsGuidDefined(playbackId))
                return ResultInfo.Fail("Stream not created");
            return ResultInfo.Pass();
        }

        ResultInfo TestGetSequences()
        {
            if (!IsGuidDefined(playbackId))
                return ResultInfo.NotExecuted("Stream not created");
            if (!IsImplemented(playbackManager.GetType(), nameof(PlaybackManager.GetSequences)))
                return ResultInfo.Fail("Method not implemented");

            // First asks for AdaptiveDensity sequences with a 30-minute span from now. If that
            // returns null, it retries with IndependentFrames and a 10-minute span. An empty but
            // non-null result still passes here, and MoveTo and Navigate then report not executed.
            this.sequences = playbackManager.GetSequences(playbackId, SequenceType.AdaptiveDensity, DateTime.Now, new TimeSpan(0, 30, 0), 10, TimeSpan.Zero, 0);
            if (sequences == null)
                this.sequences = playbackManager.GetSequences(playbackId, SequenceType.IndependentFrames, DateTime.Now, new TimeSpan(0, 10, 0), 10, TimeSpan.Zero, 0);
            if (sequences == null)
                return ResultInfo.NotExecuted("No recordings found");
            return ResultInfo.Pass();
        }

        ResultInfo TestReadData()
        {
            if (!IsGuidDefined(playbackId))
                return ResultInfo.NotExecuted("Stream not created");

            if (!IsImplemented(playbackManager.GetType(), nameof(PlaybackManager.ReadData)))
                return ResultInfo.Fail("ReadData method not implemented");

            PlaybackReadResponse response = null;
            // Makes up to 20 reads 10 ms apart, about 200 ms in all, and stops at the first
            // response with a non-null Frames list.
            for (int i = 0; i < 20; i++)
            {
                response = playbackManager.ReadData(playbackId);
                if (response != null && response.Frames != null)
                    break;
                Thread.Sleep(10);
            }
            
            if (response == null)
                return ResultInfo.Fail("PlaybackReadResponse is null");

            if (response.Frames == null || response.Frames.Count == 0)
                return ResultInfo.Fail("PlaybackReadResponse does not contain frames");

            // Null frames only raise a warning. The first frame with a missing header, a header
            // type that does not match the device type, empty header data or null data fails the
            // item.
            foreach (var frame in response.Frames)
            {
                if (frame == null)
                {
                    Logger.SetWarning("Playback: null frame received");
                    continue;
                }
                if (frame.Header == null)
                    return ResultInfo.Fail("Invalid frame received: null header");

                if (!CheckFrameHeaderType(frame.Header.HeaderType))
                    return ResultInfo.Fail($"Unexpected frame header type: {frame.Header.HeaderType}");

                if (frame.Header.HeaderData == null || frame.Header.HeaderData.Length == 0)
                    return ResultInfo.Fail("Header data not set");

                if (frame.Data == null)
                    return ResultInfo.Fail("Frame data not set");
            }
            return ResultInfo.Pass();
        }

        ResultInfo TestMoveTo()
        {
            if (!IsImplemented(playbackManager.GetType(), nameof(playbackManager.MoveTo)))
                return ResultInfo.Fail("MoveTo method not implemented");

            // Sequences are only set after GetSequences has found a created session, so this check
            // also covers playbackId.
            if (this.sequences == null || this.sequences.Count == 0)
                return ResultInfo.NotExecuted("No recording sequences available");

            var seqStart = this.sequences.First();
            var seqEnd = this.sequences.Last();
            // Targets the midpoint between the first sequence's start and the last sequence's end.
            // The seconds are cut to an int before halving, so a span of 1201 s gives 600 s.
            DateTime timeToMoveTo = seqStart.StartTime+new TimeSpan(0,0,(int)(seqEnd.EndTime - seqStart.StartTime).TotalSeconds / 2);
            // Tries StartTime first, and Forward only if that returns false; the item fails only
            // when both return false.
            if ( (! playbackManager.MoveTo(playbackId, timeToMoveTo, MoveCriteria.StartTime)) &&
                  (! playbackManager.MoveTo(playbackId, timeToMoveTo, MoveCriteria.Forward)) )
                return ResultInfo.Fail("No data found after move");
            return ResultInfo.Pass();
        }

        ResultInfo TestNavigate()
        {
            if (!IsImplemented(playbackManager.GetType(), nameof(playbackManager.Navigate)))
                return ResultInfo.Fail("Navigate method not implemented");

            if (this.sequences == null || this.sequences.Count == 0)
                return ResultInfo.NotExecuted("No recording sequences available");

            // The || chain stops at the first criterion that returns true, so Previous is tried
            // first and later criteria run only after failures. One success is enough to pass.
            if (! ( playbackManager.Navigate(playbackId, NavigateCriteria.Previous) ||
                    playbackManager.Navigate(playbackId, NavigateCriteria.Next) ||
                    playbackManager.Navigate(playbackId, NavigateCriteria.Reverse) ||
                    playbackManager.Navigate(playbackId, NavigateCriteria.Fast) ||
                    playbackManager.Navigate(playbackId, NavigateCriteria.Slow) ||
                    playbackManager.Navigate(playbackId, NavigateCriteria.Live) ) )
                return ResultInfo.Fail("Navigation failed");
            return ResultInfo.Pass();
        }

        ResultInfo TestDestroy()
        {
            if (!IsGuidDefined(playbackId))
                return ResultInfo.NotExecuted("Stream not created");
            // Destroy's outcome is not checked; reaching this call counts as a pass.
            playbackManager.Destroy(playbackId);
            return ResultInfo.Pass();
       }
    }
}
