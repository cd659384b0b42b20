// Stand-in for ActionResult and CustomActionAttribute of Windows Installer's
// Microsoft.Deployment.WindowsInstaller (DTF): what a custom action returns, and the mark on its entry point.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        Failure
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }
}
