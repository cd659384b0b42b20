/*
 * Declares a booking with its state, member, times, price and activity, together with checks and
 * actions to cancel, move, pay and book.
 */
using MeldaRen.Core.Constants;
using System;
namespace MeldaRen.Core.Interfaces
{
    public  interface IBooking
    {

        BookingState BookingState { get; set; }

        int MemberId { get; set; }

        string BookingRef { get; set; }

        DateTime StartDate { get; set; }

        DateTime EndDate { get; set; }

        decimal Price { get; set; }

        IActivity Activity { get; set; }

        /// <summary>
        /// CanCancel and CanMove pair with Cancel and Move, and each action reports its outcome as
        /// a bool.
        /// </summary>
        bool CanCancel();

        decimal CancelationFee();

        bool CanMove();

        bool Move(DateTime NewTime);

        bool Pay();

        bool Cancel();

        bool Book();
    }
}
