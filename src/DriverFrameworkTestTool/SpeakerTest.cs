/*
 * Exercises a driver's SpeakerManager by opening a speaker stream for the device, sending one
 * synthetic audio frame on it and then destroying it. The three items run in the order added and
 * share sessionId. The first item stores the id returned by CreateSpeakerStream, and the later two
 * report NotExecuted when that id is not defined. FinalizeTestRun clears the id so a later run
 * cannot reuse a stale session.
 */
using System;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Managers;

namespace DriverFrameworkTestTool
{
    // Validates 3 methods used in speakerManager: CreateSpeakerStream, SendFrame, Destroy
    internal class SpeakerTest : DeviceTest
    {
        SpeakerManager speakerManager;
        Guid sessionId;

        public SpeakerTest(DriverContext ctx, DriverDevice device)
            : base(ctx, Constants.Tests.Speaker, device, null)
        {
            speakerManager = ctx.SpeakerManager;
        }

        protected override void InitializeTestRun()
        {
            base.InitializeTestRun();

            if (speakerManager == null)
            {
                // The items are still added below even when the manager is missing.
                TestFallback = () => ResultInfo.Fail("SpeakerManager is null");
            }

            AddTestItem("CreateSpeakerStream", TestCreateSpeakerStream);
            AddTestItem("SendFrame", TestSendFrame);
            AddTestItem("Destroy", TestDestroy);
        }

        protected override void FinalizeTestRun()
        {
            sessionId = Guid.Empty;
            base.FinalizeTestRun();
        }

        ResultInfo TestCreateSpeakerStream()
        {
            sessionId = speakerManager.CreateSpeakerStream(Device.DeviceId);
            if (!IsGuidDefined(sessionId))
            {
                return ResultInfo.Fail("Speaker stream not created");
            }

            return ResultInfo.Pass();
        }
        ResultInfo TestSendFrame()
        {
            if (!IsGuidDefined(sessionId))
            {
                return ResultInfo.NotExecuted("Speaker stream not created");
            }

            if (!IsImplemented(speakerManager.GetType(), "SendFrame"))
            {
                return ResultInfo.Fail("Method not implemented");
            }

            // The header describes 16 kHz mono 16-bit audio: 256 samples × 2 bytes × 1 channel =
            // 512 bytes, matching Length and the buffer below.
            var header = new AudioHeader()
            {
                CodecType = 1,
                CodecSubtype = 0,
                SequenceNumber = 1,
                Timestamp = DateTime.Now,
                ChannelCount = 1,
                BitsPerSample = 16,
                Frequency = 16000,
                SampleCount = 256,
                Length = 512
            };

            byte[] data = new byte[512];
            // The payload content is random; the test judges only the status that SendFrame
            // returns.
            new Random().NextBytes(data);

            var status = speakerManager.SendFrame(sessionId, header, data);
            if (status != SpeakerStreamStatus.Ok)
            {
                return ResultInfo.Fail("Speaker stream status: " + status.ToString());
            }
            return ResultInfo.Pass();
        }
        ResultInfo TestDestroy()
        {
            if (!IsGuidDefined(sessionId))
            {
                return ResultInfo.NotExecuted("Speaker stream not created");
            }

            // Destroy returns nothing, so reaching this line without an exception counts as a
            // pass; any exception becomes a failure in TestBase.Run.
            speakerManager.Destroy(sessionId);
            return ResultInfo.Pass();
        }
    }
}
