/*
 * Returns system information read from the data layer, with the version of the assembly containing
 * this code filled in on the result before it is handed back.
 */
using System;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;

using MeldaRen.Core.Interfaces;
using Tran = MeldaRen.Core.Transport;
using Xml = System.Xml;
using System.Reflection;

namespace MeldaRen.Core.Business
{
    public class SystemInfo : BaseBusinessObject, ISystemInfo
    {
        #region ISystemInfo Members
        /// <summary>
        /// Gets the system information, including the core assembly version.
        /// </summary>
        /// <returns></returns>
        public Tran.ResultObjects.SystemInfo GetSystemInfo()
        {
            MeldaRen.Core.Data.SystemInfo sysInfo = new MeldaRen.Core.Data.SystemInfo();
            Tran.ResultObjects.SystemInfo sysInfoDetails = sysInfo.GetSystemInfo();
            // ref lets the version assignment reach this variable whether the result type is a
            // class or a struct.
            GetCoreProperties(ref sysInfoDetails);

            return sysInfoDetails;
        }

        private void GetCoreProperties(ref Tran.ResultObjects.SystemInfo sysInfo)
        {
            sysInfo.CoreDllVersion = GetCoreDllVersion();
            return;
        }

        private string GetCoreDllVersion()
        {
            Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // Four-part form when all parts are set, e.g. 1.2.0.0.
            return assemblyVersion.ToString();
        }
        #endregion
    }
}
