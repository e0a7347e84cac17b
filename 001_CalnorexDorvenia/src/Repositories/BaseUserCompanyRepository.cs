/*
 * Wraps a PageUpX repository so that reads return only rows for the signed-in user and the chosen
 * farm or companies, with all three values read from Xamarin.Essentials Preferences on each
 * access. GetItemsAsync does the filtering, and Any and GetItemAsync build on it.
 * GetItemsBaseAsync skips the filtering. Deletes that the base reports as failed are logged to App
 * Center Analytics.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Microsoft.AppCenter.Analytics;
using PageUpX.DataAccess;
using PageUpX.DataAccess.DataAccessor;
using PageUpX.DataAccess.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Linq.Expressions;
using Calnorex.Dorvenia.Repositories.Interfaces;
using System.Security.Principal;

namespace Calnorex.Dorvenia.Repositories
{
    public class BaseUserCompanyRepository<T, TEntityId> : PuxSimpleRepositoryBase<T, string>, IBaseUserCompanyRepository<T>
        where T : IBaseEntity<TEntityId>
    {
        /// <summary>
        /// A value of 0, which is also the default when the key is absent, turns off the user
        /// filter.
        /// </summary>
        private long _userId => Preferences.Get("UserId", 0L);

        private long _selectedCompanyId => Preferences.Get("SelectedFarmId", 0L);

        /// <summary>
        /// The ids are stored joined by '-', so "12-40" gives 12 and 40; a non-numeric part makes
        /// long.Parse throw. An empty or missing value gives null.
        /// </summary>
        private IEnumerable<long> _companyIds => !string.IsNullOrEmpty(Preferences.Get("SelectedCompanyIds", string.Empty)) ? Preferences.Get("SelectedCompanyIds", string.Empty).Split('-').Select(x => long.Parse(x)) : null;


        public BaseUserCompanyRepository(PageUpX.DataAccess.DataAccessor.IPuxSimpleDataAccessor<T, string> puxDataAccess) : base(puxDataAccess)
        {
        }

        /// <summary>
        /// Counts only the rows that pass the user and company filter, not the whole store.
        /// </summary>
        public async Task<bool> Any()
        {
            var entities = await this.GetItemsAsync();
            return entities?.Any() ?? false;
        }

        /// <summary>
        /// Returns the first row that passes both the caller's filter and the user and company
        /// filter, or default when none do.
        /// </summary>
        public override async Task<T> GetItemAsync(Expression<Func<T, bool>> filter = null)
        {
            var entities = await GetItemsAsync(filter);
            return entities?.Any() ?? false ? entities.First() : default;
        }

        /// <summary>
        /// Goes straight to the base query, so rows of other users and companies are included.
        /// </summary>
        public async Task<IEnumerable<T>> GetItemsBaseAsync(Expression<Func<T, bool>> filter = null)
        {
            return await base.GetItemsAsync(filter);
        }

        public override async Task<IEnumerable<T>> GetItemsAsync(Expression<Func<T, bool>> filter = null)
        {
            var entities = await base.GetItemsAsync(filter);
            // An empty result is returned as it is, before any filtering.
            if (!entities?.Any() ?? false)
                return entities;

            if (_userId != 0)
                entities = entities.Where(x => x.UserId == _userId);

            // The company list is read once: the query runs when the caller enumerates it, and the
            // selection may have changed by then.
            var companyIds = _companyIds;
            // A selected farm takes precedence over the company list. For example, with farm 7
            // selected, a row whose Companies are [3, 7] is kept and a row with [3] is dropped.
            if (_selectedCompanyId != 0)
            {
                return entities?.Where(x => x.Companies?.Any(y => y == _selectedCompanyId) ?? false);
            }
            else if (companyIds?.Any() ?? false)
            {
                // With ids "3-5", a row whose Companies are [5] is kept, and a row with null or
                // empty Companies is dropped.
                return entities?.Where(x => (x.Companies?.Any() ?? false) && x.Companies.Any(company => companyIds.Contains(company)));
            }

            // With no farm and no company list set, only rows that belong to no company remain.
            return entities?.Where(x => x.Companies == null || !x.Companies.Any());
        }

        public override async Task<bool> DeleteItemsAsync(IEnumerable<T> items)
        {
            var isDeleted = await base.DeleteItemsAsync(items);

            if (!isDeleted)
            {
                // The event name is the current month and year in MM/yyyy form, and the property
                // value is the entity type's name. The base result is returned unchanged.
                var activeMonthYear = $"{DateTime.Now:MM/yyyy}";

                var props = new Dictionary<string, string> {
                             { "DONNEES NON SUPPRIMÉES", typeof(T).Name }
                };

                Analytics.TrackEvent(activeMonthYear, props);
            }

            return isDeleted;
        }
    }
}
