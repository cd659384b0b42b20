// The sale invoice enums live in the namespace MeldaRen.Core.Constants.SaleInvoice; code all over the assembly names
// them as SaleInvoice.StatusInd, SaleInvoice.TypeInd and so on. This alias makes that form reach their one home.
// Where the class Buisness.SaleInvoice is in scope through the enclosing namespace, the class wins; elsewhere the class
// is written as Buisness.SaleInvoice. (Subscriptions.<Enum> is written Constants.Subscriptions.<Enum>: the name
// Subscriptions is the class Data.Subscriptions or Business.Subscriptions in too many files to alias it.)
global using SaleInvoice = MeldaRen.Core.Constants.SaleInvoice;
