/*
 * A device raising CardSwiped events and exposing its current SwipeData.
 */
using System;

namespace MeldaRen.Core.Devices
{
    public interface ISwipeReader : IDevice
    {
        event EventHandler<SwipeReaderEventArgs> CardSwiped;
        SwipeData CurrentData { get; }
    }
}
