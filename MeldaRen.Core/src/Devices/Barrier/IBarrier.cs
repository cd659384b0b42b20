using System;
using System.Collections.Generic;
namespace MeldaRen.Core.Devices.Barrier
{
    using Constants = Constants;

    /// <summary>A single barrier which can process commands</summary>
    public interface IBarrier : IDevice
    {
        /// <summary>Sends a command to the barrier</summary>
        void SendCommand(Constants.BarrierCommand command, Guid barrierId);
    }

    /// <summary>A barrier controller that can read from swipe readers</summary>
    public interface IBarrierController : IBarrier, IDevice
    {
        /// <summary>Fires when a card is swiped. This is the same as last read for polled readers.</summary>
        event EventHandler<SwipeReaderEventArgs> CardSwiped;

        /// <summary>Gets the connected barriers</summary>
        IEnumerable<IBarrier> Barriers { get; }

        /// <summary>Gets the connected readers</summary>
        IEnumerable<ISwipeReader> Readers { get; }
    }
}
