/*
 * Describes a payment method by id and description, with its EFT system and collection interface
 * values.
 */
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.MemberReference;


namespace MeldaRen.Core.Transport
{
    public class PaymentMethod
    {
        public string ID { get; set; }
        public string Description { get; set; }
        public EFTSystemInd EftSystem { get; set; }
        public CollectionInterfaceInd CollectionInterface { get; set; }
    }
}
