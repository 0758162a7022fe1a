/*
 * Exercises a driver's stream manager for one device and stream by creating a streaming session,
 * fetching a live frame from it and destroying it. The items run in the order added and share
 * sessionId, which the first item sets. The later two report NotExecuted when the id is not
 * defined, and FinalizeTestRun clears it after each run.
 */
using System;
using System.Threading;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Managers;

namespace DriverFrameworkTestTool
{
    // Validates 3 methods used in streamManager: CreateStream, GetLiveFrame, DestroyStream
    internal class StreamingTest: DeviceTest
    {
        Guid sessionId;
        SessionEnabledStreamManager streamManager;

        public StreamingTest(DriverContext ctx, DriverDevice device, string streamId) : base(ctx, Constants.Tests.Streaming, device, streamId) 
        {
            streamManager = ctx.StreamManager;
        }

        protected override void InitializeTestRun()
        {
            base.InitializeTestRun();

            if (streamManager == null)
            {
                TestFallback = () => ResultInfo.Fail("StreamManager is null");
            }

            AddTestItem("CreateStream", TestCreateStream);
            AddTestItem("GetLiveFrame", TestGetLiveFrame);
            AddTestItem("DestroyStream", TestDestroyStream);
        }

        protected override void FinalizeTestRun()
        {
            sessionId = Guid.Empty;
            base.FinalizeTestRun();
        }

        ResultInfo TestCreateStream()
        {
            // StreamId must be a GUID string; otherwise the Guid constructor throws and
            // TestBase.Run records the item as failed with the exception message.
            sessionId = streamManager.CreateStream(Device.DeviceId, new Guid(StreamId));
            if (!IsGuidDefined(sessionId))
            {
                return ResultInfo.Fail("Streaming session not created");
            }

            return ResultInfo.Pass();
        }
        ResultInfo TestGetLiveFrame()
        {
            if (!IsGuidDefined(sessionId))
            {
                return ResultInfo.NotExecuted("Streaming session not created");
            }

            GetLiveFrameResult frameResult = GetLiveFrameResult.EmptyResult;
            // Up to 20 attempts are made, each passing a 10-second timeout, with a 10 ms pause
            // after each empty result; the first non-empty result ends the loop.
            for (int i = 0; i < 20; i++)
            {
                frameResult = streamManager.GetLiveFrame(sessionId, new TimeSpan(0, 0, 10));
                if(frameResult != GetLiveFrameResult.EmptyResult)
                {
                    break;
                }
                Thread.Sleep(10);
            }

            if (frameResult == GetLiveFrameResult.EmptyResult)
            {
                return ResultInfo.Fail("Empty result received");
            }
            // The checks run in order and the first failing one decides the message; the header
            // type is judged by CheckFrameHeaderType.
            if (frameResult.StreamLiveStatus != StreamLiveStatus.Ok)
            {
                return ResultInfo.Fail("Stream status: " + frameResult.StreamLiveStatus.ToString());
            }
            if (!CheckFrameHeaderType(frameResult.Header.HeaderType))
            {
                return ResultInfo.Fail("Unexpected frame header type: " + frameResult.Header.HeaderType.ToString());
            }
            if(frameResult.Header.HeaderData == null || frameResult.Header.HeaderData.Length == 0)
            {
                return ResultInfo.Fail("Header data not set");
            }
            // Only a null frame payload fails; an empty array passes.
            if(frameResult.Data == null)
            {
                return ResultInfo.Fail("Frame data not set");
            }

            return ResultInfo.Pass();
        }
        ResultInfo TestDestroyStream()
        {
            if (!IsGuidDefined(sessionId))
            {
                return ResultInfo.NotExecuted("Streaming session not created");
            }

            // As in the speaker test, a destroy call that returns without throwing counts as a
            // pass.
            streamManager.DestroyStream(sessionId);
            return ResultInfo.Pass();
        }
    }
}
