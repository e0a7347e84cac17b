/*
 * Prepares a company for a searchable, selectable list, built either from raw values or from
 * company, site and contact entities. Both constructors build the same search text, mark the
 * company selected when its id equals the "SelectedFarmId" preference, and start Scoring at zero.
 * Only IsSelected raises change notifications.
 */
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class CompanyEntityWrapper : ReactiveObject
    {
        private bool _isSelected;

        public CompanyEntityWrapper(
            long companyId, long? parentId, string companyName, string clientNumber,
            bool isActive, IEnumerable<string> sites, string contacts)
        {
            CompanyId = companyId;
            ParentId = parentId;
            CompanyName = companyName;
            ClientNumber = clientNumber;
            IsActive = isActive;
            Sites = sites;
            Contacts = contacts;
            // The search text is the client number, name, space-joined sites and contacts,
            // separated by spaces. "12", "Farm", sites "A" and "B" and contacts "X" give "12 Farm
            // A B X". Empty sites leave a double space.
            StringToSearch = ClientNumber + " " + CompanyName + " " + (Sites?.Any() == true ? string.Join(" ", Sites) : string.Empty) + " " + Contacts;
            // When no preference is stored, the default 0 is compared, so only a CompanyId of 0
            // starts selected.
            IsSelected = CompanyId == Preferences.Get("SelectedFarmId", default(long));
            Scoring = 0;
        }

        public CompanyEntityWrapper(CompanyEntity company, IEnumerable<SiteEntity> sites, IEnumerable<ContactEntity> contacts)
        {
            CompanyId = company.CalnorexId;
            ParentId = company.ParentId;
            CompanyName = company.Name;
            ClientNumber = company.ClientNumber;
            IsActive = company.IsActive;
            // Sites is a deferred projection over the given sites and is read again on each
            // enumeration. Null sites leave Sites null and Cities empty. Only this constructor
            // fills Cities.
            Sites = sites?.Select(x => x.ShortInvertedAddress);
            Cities = string.Join(" ", sites?.Select(x => x.City) ?? Enumerable.Empty<string>());
            // Contacts are empty when the list is null or holds only null entries. Otherwise all
            // non-null entries are joined.
            Contacts = contacts?.Any(x => x != null) != true ? string.Empty : string.Join(", ", contacts.Where(x => x != null).Select(x => x.FormattedName));
            StringToSearch = ClientNumber + " " + CompanyName + " " + (Sites?.Any() == true ? string.Join(" ", Sites) : string.Empty) + " " + Contacts;
            IsSelected = CompanyId == Preferences.Get("SelectedFarmId", default(long));
            Scoring = 0;
        }

        public long CompanyId { get; set; }

        public long? ParentId { get; set; }

        public string CompanyName { get; set; }

        public string ClientNumber { get; set; }

        public bool IsActive { get; set; }

        public string StringToSearch { get; set; }

        /// <summary>
        /// Joins the client number and name, for example "12 - Farm".
        /// </summary>
        public string IdName => ClientNumber + " - " + CompanyName;

        public IEnumerable<string> Sites { get; set; }

        public string Contacts { get; set; }

        public int Scoring { get; set; }

        public string Cities { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }
    }
}
