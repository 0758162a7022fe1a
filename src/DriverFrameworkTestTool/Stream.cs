/*
 * Plain data holders for one stream of a device under test: its name, reference id, remote
 * playback flag and settings, plus each metadata kind it supports, with that kind's type id, valid
 * time and settings.
 */
using System;
using System.Collections.Generic;

namespace DriverFrameworkTestTool
{
    internal class Stream
    {
        public string DisplayName { get; set; }
        public string ReferenceId { get; set; }
        public bool RemotePlaybackSupport { get; set; }
        public ICollection<MetadataSupport> MetadataSupport { get; set; }
        public ICollection<SettingInstance> DefinedSettings { get; set; }
    }

    internal class MetadataSupport
    {
        public string DisplayName { get; set; }
        public Guid MetadataType { get; set; }
        public TimeSpan ValidTime { get; set; }
        public ICollection<SettingInstance> DefinedSettings { get; set; }
    }
}
