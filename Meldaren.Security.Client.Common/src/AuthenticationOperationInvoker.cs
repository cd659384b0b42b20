/*
 * Wraps a WCF operation invoker so that each synchronous call and each asynchronous begin
 * authenticates the request before the wrapped invoker runs the operation. Authenticate takes the
 * first input as a BaseRequest and passes its AuthToken and ApplicationName to SecurityManager. It
 * then puts a GSPrincipal built from the result into Thread.CurrentPrincipal, where the permission
 * demands read it. Failures become FaultExceptions, so the client receives a SOAP fault instead of
 * a raw exception.
 */
using System;
using System.ServiceModel.Dispatcher;
using Meldaren.Leisure.Security.Entities;
using System.ServiceModel;

namespace Meldaren.Security.Client.Common
{
    class AuthenticationOperationInvoker : IOperationInvoker
    {
        /// <summary>
        /// The invoker that was on the dispatch operation before wrapping; every member delegates
        /// to it, after authentication where that applies.
        /// </summary>
        private IOperationInvoker defaultInvoker;

        public AuthenticationOperationInvoker(IOperationInvoker defaultInvoker)
        {
            this.defaultInvoker = defaultInvoker;
        }

        #region IOperationInvoker Members

        public object[] AllocateInputs()
        {
            return defaultInvoker.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            // Runs first so the principal is set before the operation body, and any permission
            // demand inside it, executes.
            Authenticate(inputs);
            return defaultInvoker.Invoke(instance, inputs, out outputs);
        }

        /// <summary>
        /// If inputs is null or empty the whole check is skipped, and Thread.CurrentPrincipal keeps
        /// whatever value it already had.
        /// </summary>
        private void Authenticate(object[] inputs)
        {
            // assumes all service method parameters are BaseRequest
            if (inputs != null && inputs.Length > 0)
            {
                try
                { 
                    // inputs array holds the input parameter value, i.e. request ; the name is inputs
                    BaseRequest req = inputs[0] as BaseRequest;

                    // The ArgumentException below is caught by the general handler, so the client
                    // sees a FaultException reading "Exception: System.ArgumentException. Message:
                    // ...".
                    if (req == null)
                        throw new ArgumentException("BaseRequest parameter is null or does not exist. Check that the interface method signature includes a BaseRequest parameter.", "inputs");

                    SecurityManager securityManager = new SecurityManager(PermissionHelper.service);
                    var authResponse = securityManager.AuthenticateUser(req.AuthToken, req.ApplicationName);

                    
                    System.Threading.Thread.CurrentPrincipal = new GSPrincipal(null, req, authResponse);

                }
                catch (System.Security.SecurityException ex)
                {
                    // Untrusted-zone failures carry the AccessDenied reason text instead of the
                    // exception message; the message itself still goes into the SecurityFault
                    // detail.
                    if (ex.Zone == System.Security.SecurityZone.Untrusted)
                    {
                        throw new FaultException<SecurityFault>(
                            new SecurityFault(ex.Message), new FaultReason(GSFaultReason.AccessDenied.ToString()));
                    }
                    else
                    {
                        throw new FaultException<SecurityFault>(
                            new SecurityFault(ex.Message), new FaultReason(ex.Message));
                    }
                }
                catch (Exception ex)
                {
                    throw new FaultException(
                        "Exception: " + ex.GetType().ToString() + ". Message: " + ex.Message);
                }
            }
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            Authenticate(inputs);
            return defaultInvoker.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            // Nothing is authenticated here, because InvokeBegin already did so for the same call.
            return defaultInvoker.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous
        {
            get { return defaultInvoker.IsSynchronous;}
        }

        #endregion
    }
}
