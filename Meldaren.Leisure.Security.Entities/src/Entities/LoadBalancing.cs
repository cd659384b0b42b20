/*
 * Maps a PetaPoco record to the LoadBalancing table, keyed by CacheKey, storing CacheData text
 * with a CacheTimeSpanUTC DateTime and a CacheHash string.
 */
using System;
using PetaPoco;

namespace Meldaren.Leisure.Security.Entities.Entities
{
    [TableName("LoadBalancing")]
    [PrimaryKey("CacheKey")]
    public class LoadBalancing
    {
        public string CacheKey { get; set; }

        public string CacheData { get; set; }

        public DateTime CacheTimeSpanUTC { get; set; }

        public string CacheHash { get; set; }

        public LoadBalancing()
        {}
    }
}
