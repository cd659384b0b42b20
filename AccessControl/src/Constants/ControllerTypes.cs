/*
 * Holds string names for two controller types: ASP and Pelnorex.
 */
#region Using Directives


#endregion

namespace AccessControl.Constants
{
    public class ControllerTypes
    {

        public const string ASP = "ASP";
        public const string Pelnorex = "Pelnorex";
    }
}
