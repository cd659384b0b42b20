/*
 * Two overloads return system data as string lists; one takes outputType.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface ISystemData
    {
        List<string> GetSystemData();

        List<string> GetSystemData(int outputType);
    }
}
