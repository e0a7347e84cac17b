/*
 * Holds the name and commune chosen in a parcel dialog; both stay null until assigned.
 */
using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    public class ParcelleDialogResult
    {

        public ParcelleDialogResult()
        {
        }

        public string Name { get; set; }

        public ReferenceAgriEntity Commune { get; set; }
    }
}
