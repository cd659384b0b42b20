/*
 * Serializable payment outcomes: 0 awaiting, 1 to 5 paid variants, -1 failed.
 */
using System;

namespace MeldaRen.Core.Buisness
{
	[Serializable]
	public enum WebPaymentInd
	{
		AwaitingPayment = 0,
		Paid = 1,
		PaidWithPdfError = 2,
		PaidWithEmailError = 3,
		PaidWithEmailAndPdfError = 4,
		PaidWithOtherError = 5,
		Failed = -1
	}
}
