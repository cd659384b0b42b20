/*
 * Application exception whose message has a new line plus the executing assembly's name and
 * version appended, built once into a static field.
 */
using System;
using System.Reflection;

namespace MemberWebService.Errors
{
    public class MWSAppException : ApplicationException
    {
        public MWSAppException(string errorMessageDetails) : base(errorMessageDetails +versionInfo)
        {       
        }

        private static readonly string versionInfo =
                string.Format("{0}Assembly Name: {1}. Assembly Version: {2}.", Environment.NewLine,
                Assembly.GetExecutingAssembly().GetName().Name,
                Assembly.GetExecutingAssembly().GetName().Version.ToString());
    }
}
