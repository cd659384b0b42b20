/*
 * Classifies a scanned card string by its two-character prefix ("$T", "$S", "$P", "$X") as
 * booking, subscription, product or barcode, treating anything else as a member card, and strips
 * that prefix. GetSwipeType stores the card and type that the properties and the parameterless
 * RemovePrefix read, so it must be called first.
 */
namespace AccessControl.Helpers
{
	public class SwipeHelper
	{
		private string _cardId = "";
		private SwipeTypes _type = SwipeTypes.Unknown;

		private const string BOOKING_PREFIX = "$T";
		private const string SUBSCRIPTION_PREFIX = "$S";
		private const string PRODUCT_PREFIX = "$P";
		private const string CODE_PREFIX = "$X";

		public SwipeTypes SwipeType
		{
			get
			{
				return _type;
			}
		}

		public string CardId
		{
			get
			{
				return _cardId;
			}
		}

		public string CardIdWithoutPrefix
		{
			get
			{
				return RemovePrefix();
			}
		}

		/// <summary>
		/// Prefix tests ignore case through ToUpper, and the prefixes cannot overlap, so at most
		/// one branch fires. Example: "$p123" gives Product, and CardIdWithoutPrefix then returns
		/// "123".
		/// </summary>
		public SwipeTypes GetSwipeType(string cardId)
		{
			_cardId = cardId;
			_type = SwipeTypes.Member;

			if(cardId.ToUpper().StartsWith(BOOKING_PREFIX))
			{
				_type = SwipeTypes.Booking;
			}

			if(cardId.ToUpper().StartsWith(SUBSCRIPTION_PREFIX))
			{
				_type = SwipeTypes.Subscription;
			}

			if(cardId.ToUpper().StartsWith(PRODUCT_PREFIX))
			{
				_type = SwipeTypes.Product;
			}

			if(cardId.ToUpper().StartsWith(CODE_PREFIX))
			{
				_type = SwipeTypes.Barcode;
			}

			return _type;
		}

		public string RemovePrefix()
		{
			return RemovePrefix(_cardId, _type);
		}

		/// <summary>
		/// Strips only when the given type and the card's prefix agree; otherwise the card is
		/// returned unchanged, so before any GetSwipeType call the parameterless overload returns
		/// "".
		/// </summary>
		public string RemovePrefix(string cardId, SwipeTypes swipeType)
		{
			if (swipeType == SwipeTypes.Booking && cardId.ToUpper().StartsWith(BOOKING_PREFIX))
			{
				return cardId.Remove(0, BOOKING_PREFIX.Length);
			}

			if (swipeType == SwipeTypes.Subscription && cardId.ToUpper().StartsWith(SUBSCRIPTION_PREFIX))
			{
				return cardId.Remove(0, SUBSCRIPTION_PREFIX.Length);
			}

			if (swipeType == SwipeTypes.Product && cardId.ToUpper().StartsWith(PRODUCT_PREFIX))
			{
				return cardId.Remove(0, PRODUCT_PREFIX.Length);
			}

			if (swipeType == SwipeTypes.Barcode && cardId.ToUpper().StartsWith(CODE_PREFIX))
			{
				return cardId.Remove(0, CODE_PREFIX.Length);
			}

			return cardId;
		}
	}
}
