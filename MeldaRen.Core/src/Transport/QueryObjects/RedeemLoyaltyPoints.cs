/*
 * Pairs a count of loyalty points with their decimal value for redemption.
 */
namespace MeldaRen.Core.Transport.QueryObjects
{
  public class RedeemLoyaltyPoints
  {
    public decimal LoyaltyPointsValue { get; set; }
    public int NumberOfLoyaltyPoints { get; set; }
  }
}
