namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum AccessControlBarcodeParametersResult
    {
        /// <summary>
        /// Valid is 0 and is the default.
        /// </summary>
        Valid,
        InvalidChecksum,
        InvalidFormat,
        UnknownError,
        /// <summary>
        /// The barcode decoded: the same as Valid.
        /// </summary>
        Success = Valid
    }
}
