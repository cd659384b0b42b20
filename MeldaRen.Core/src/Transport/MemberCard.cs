/*
 * Defines a card type and a member card that inherits it. The nullable flags let a value be absent
 * as well as true or false.
 */
namespace MeldaRen.Core.Transport
{
    public class MemberCard : CardType
    {
        public string CardId { get; set; }
        public bool? Delete { get; set; }
    }
    public class CardType
    {
        public string CardTypeID { get; set; }
        public string CardTypeDescription { get; set; }
        public bool? SupportsMultiples { get; set; }
    }
}
