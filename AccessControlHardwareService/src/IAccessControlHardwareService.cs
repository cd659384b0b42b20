/*
 * Declares the settable properties an access-control hardware service exposes: its service name,
 * display name, description, main-loop interval, web credentials and site id. It contains no
 * methods.
 */
using System.ComponentModel;
using AccessControlHardwareService.Devices;
using Meldaren.Common.Service;
using AccessControlHardwareService.Helpers;
using AccessControlHardwareService.Factories;
using AccessControlHardwareService.ResponseTypes;
using AccessControlHardwareService.Handlers;

namespace AccessControlHardwareService
{
    public interface IAccessControlHardwareService
    {
        string Name { get; set; }
        string DisplayName { get; set; }
        string Description { get; set; }
        int ServiceMainInterval { get; set; }

        string UserName { get; set; }
        string Password { get; set; }
        string SiteId { get; set; }
    }
}
