/*
 * Declares two contracts in two namespaces. IVolumeService offers a mute call.
 * IVideoPlayerController exposes a player's settable status and duration, where the status takes
 * the VideoStatus values.
 */
using System;

namespace MileTro.Views
{
    internal interface IVolumeService
    {
        void Mute();
    }
}

namespace FormsVideoLibrary
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }
        TimeSpan Duration { get; set; }
    }

    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
