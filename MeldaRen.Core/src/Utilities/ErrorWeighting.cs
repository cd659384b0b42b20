namespace MeldaRen.Core.Utilities
{
    // Summary:
    //     A structure encapsulating the error message
    public class ErrorWeighting<T>
    {
        // Summmary:
        //     sets the error type...
        private T _Error;

        public T Error
        {
            get { return _Error; }
            set { _Error = value; }
        }

        // Summary:
        //     sets the weighting of the error. Is the error fatal? or just a warning.
        private MeldaRen.Core.Constants.ErrorWeights _ErrorWeight = MeldaRen.Core.Constants.ErrorWeights.Error;

        /// <summary>
        /// Starts as Error even when Error still holds default(T), so the weight alone does not
        /// show whether a failure happened.
        /// </summary>
        public MeldaRen.Core.Constants.ErrorWeights ErrorWeight
        {
            get { return _ErrorWeight; }
            set { _ErrorWeight = value; }
        }

        /// Summary:
        /// Create an ErrorWeighting object with a default error and error weight of Error
        public ErrorWeighting()
        {
            // For MailError, default(T) is None.
            this._Error = default(T);
            this._ErrorWeight = Constants.ErrorWeights.Error;
        }
    }
}
