/*
 * Marks a service operation so that, on the dispatch side, its invoker is replaced by an
 * AuthenticationOperationInvoker; the other behavior hooks do nothing, so client proxies are
 * unaffected.
 */
using System;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Meldaren.Security.Client.Common
{
    [AttributeUsage(AttributeTargets.Method)]
    public class AuthorizedMethodAttribute : Attribute, IOperationBehavior
    {
        #region IOperationBehavior Members

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The existing invoker is kept and wrapped, so the operation still runs through it
            // after authentication.
            IOperationInvoker defaultInvoker = dispatchOperation.Invoker;
            dispatchOperation.Invoker = new AuthenticationOperationInvoker(defaultInvoker);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        #endregion
    }
}
