using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
	public interface ISystemData : IBaseDataObject
	{
		/// <summary>
		/// Obsolete method, GetSystemData(bool encryptData, int outputType) should be used instead
		/// </summary>
		/// <returns>The System data Encoded</returns>
		string GetSystemData(bool encryptData);

		/// <summary>
		/// The outputType argument is a plain int.
		/// </summary>
		string GetSystemData(bool encryptData, int outputType);
	}
}
