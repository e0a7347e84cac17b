/*
 * Base for locally stored entities. Each constructor reads the user and the selected farm or
 * companies from Preferences and builds the string primary key Id from them, optionally followed
 * by the remote id or a caller-supplied key.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using PageUpX.Core.Entities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class BaseEntity<TCalnorexId> : IBaseEntity<TCalnorexId>, IPuxEntity<string>
    {
        #region CTOR

        public BaseEntity()
        {
            UserId = Preferences.Get("UserId", 0L);
            var farmId = Preferences.Get("SelectedFarmId", 0L);
            // A nonzero farm wins, so farm 7 gives "7"; otherwise SelectedCompanyIds is used, for
            // example "3-5".
            CompanyIds = farmId == 0 ? Preferences.Get("SelectedCompanyIds", string.Empty) : farmId.ToString();
            Id = $"{UserId}_{ (string.IsNullOrEmpty(CompanyIds) ? "0" : CompanyIds)}";
        }

        public BaseEntity(TCalnorexId entityId) : this()
        {
            CalnorexId = entityId;
            // User 12, companies "3-5" and remote id 40 give "12_3-5_40"; empty companies become
            // "0".
            Id = $"{UserId}_{ (string.IsNullOrEmpty(CompanyIds) ? "0" : CompanyIds)}_{CalnorexId}";

        }

        public BaseEntity(TCalnorexId entityId, string compositeId) : this()
        {
            CalnorexId = entityId;
            Id = $"{UserId}_{ (string.IsNullOrEmpty(CompanyIds) ? "0" : CompanyIds)}_{compositeId}";

        }

        [PrimaryKey]
        public string Id { get; set; }
        public TCalnorexId CalnorexId { get; set; }
        public long UserId { get; set; }
        public string CompanyIds { get; set; }
        [Ignore]
        public IEnumerable<long> Companies { get => string.IsNullOrEmpty(CompanyIds) ? null : CompanyIds.Split('-').Select(x => Int64.Parse(x)); }
        #endregion
    }
}
