/*
 * Declares an abstraction for reading and writing installer properties by key and for writing log
 * messages.
 */
using System;

namespace Meldaren.Common.Installer
{
    public interface IInstallerSession
    {
        bool CanAccessSession { get; set; }

        string GetInstallerPropertyValue(String propertyKey);

        void SetInstallerPropertyValue(String propertyKey, String value);

        void Log(String message);
    }
}
