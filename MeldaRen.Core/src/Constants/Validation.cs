namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Values of the yes/no indicator columns (OneOffPaymentInd, AllocationTypeInd and the like).
    /// </summary>
    public static class Validation
    {
        public const int YesInt = 1;
    }
}
