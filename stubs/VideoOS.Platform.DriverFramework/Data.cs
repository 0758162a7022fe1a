// Stand-in for VideoOS.Platform.DriverFramework.Data: the frames, headers and results that a driver's
// managers hand back, with only the members that the test tool and the stand-in driver use.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.DriverFramework.Data
{
    public enum HeaderType
    {
        Unknown,
        Video,
        Audio,
        Metadata,
    }

    /// <summary>
    /// The header of a frame: its kind, its place in the stream and the codec data that goes with it.
    /// </summary>
    public class BaseDataHeader
    {
        public HeaderType HeaderType { get; set; }
        public int SequenceNumber { get; set; }
        public DateTime Timestamp { get; set; }
        public int Length { get; set; }
        public byte[] HeaderData { get; set; }
    }

    public class AudioHeader : BaseDataHeader
    {
        public AudioHeader()
        {
            HeaderType = HeaderType.Audio;
        }

        public int CodecType { get; set; }
        public int CodecSubtype { get; set; }
        public int ChannelCount { get; set; }
        public int BitsPerSample { get; set; }
        public int Frequency { get; set; }
        public int SampleCount { get; set; }
    }

    public enum StreamLiveStatus
    {
        Ok,
        NoData,
    }

    public class GetLiveFrameResult
    {
        /// <summary>
        /// The result that says no frame was there.
        /// </summary>
        public static readonly GetLiveFrameResult EmptyResult = new GetLiveFrameResult { StreamLiveStatus = StreamLiveStatus.NoData };

        public StreamLiveStatus StreamLiveStatus { get; set; }
        public BaseDataHeader Header { get; set; }
        public byte[] Data { get; set; }
    }

    public enum SpeakerStreamStatus
    {
        Ok,
        InvalidSession,
        InvalidData,
    }

    public enum SequenceType
    {
        IndependentFrames,
        AdaptiveDensity,
    }

    public class SequenceEntry
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public enum MoveCriteria
    {
        StartTime,
        Forward,
    }

    public enum NavigateCriteria
    {
        Previous,
        Next,
        Reverse,
        Fast,
        Slow,
        Live,
    }

    public class PlaybackFrame
    {
        public BaseDataHeader Header { get; set; }
        public byte[] Data { get; set; }
    }

    public class PlaybackReadResponse
    {
        public ICollection<PlaybackFrame> Frames { get; set; }
    }
}
