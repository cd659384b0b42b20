/*
 * Describes one product line on a sales invoice: amount, discount and sub-discount, price level,
 * product and counter, time band, tax code and rate.
 */
namespace MeldaRen.Core.Transport.QueryObjects
{
  public class SalesInvoiceProductRequest
  {
    public int SalesInvoiceId { get; set; }
    public decimal Amount { get; set; }
    public decimal Discount { get; set; }
    public string PriceLevelId { get; set; }
    public int ProductCounter { get; set; }
    public string ProductId { get; set; }
    public string TimeBandId { get; set; }
    public string TaxCodeId { get; set; }
    public decimal TaxRate { get; set; }
    public decimal SubDiscount { get; set; }
  }
}
