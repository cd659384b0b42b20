/*
 * Marks an admin session as valid by storing a fixed prefix joined to today's local date;
 * CheckValid accepts only an exact match, so a stored value lapses once the date changes.
 */
using System;
using MeldaRen.Core.Business;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
	public class AdminUser
	{
		private string logonString;
		//used for actually checking you have logged in...
		private const string firstPart = "G6shs8K209";
		public AdminUser()
		{
			logonString = string.Empty;
		}

		public void SetLogonString()
		{
			logonString = firstPart + DateTime.Now.ToString("ddMMyyyy");
		}

		public bool CheckValid()
		{
			if (string.IsNullOrEmpty(logonString))
			{
				return false;
			}
			if (!logonString.Equals(firstPart + DateTime.Now.ToString("ddMMyyyy")))
			{
				return false;
			}
			return true;
		}
	}
}
