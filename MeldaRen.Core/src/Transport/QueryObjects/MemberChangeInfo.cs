/*
 * Serializable query holding a system name, last run ID and page size, with a 500 default
 * constant.
 */
namespace MeldaRen.Core.Transport.QueryObjects
{
    using System;

    [Serializable]
    public class MemberChangeInfo
    {
        public const int DEFAULT_PAGE_SIZE = 500;

        public string SystemName { get; set; }
        public int LastRunId { get; set; }
        public int PageSize { get; set; }
    }
}
