/*
 * Describes sale invoice lines. SaleInvoiceProduct holds one product's price, quantity, total and
 * discount, and SalesInvoiceTypeInd pairs an id with a type number using public fields.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SaleInvoiceProduct
	{
		public int SaleInvoiceID { get; set; }
		public String ProductID { get; set; }
		public String ProductDescription { get; set; }
		public String PriceLevelID { get; set; }
		public String TimebandID { get; set; }
		public decimal Price { get; set; }
		public int Quantity { get; set; }
		public decimal Total { get; set; }
		public String SecondLanguageDescription { get; set; }
		public decimal DiscountAmount { get; set; }
		public int DiscountId { get; set; }

        /// <summary>
        /// ResourceInd and TypeInd carry XmlIgnore, so XML output omits them.
        /// </summary>
        [XmlIgnore]
		public int ResourceInd { get; set; }
        [XmlIgnore]
		public int TypeInd { get; set; }
	}

	public class SalesInvoiceTypeInd
	{
		public int Id;
		public int TypeInd;
	}
}
