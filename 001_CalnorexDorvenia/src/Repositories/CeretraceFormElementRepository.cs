/*
 * Looks up and copies the elements of a form, keyed by step number, form id and element id. The
 * two getters filter through the inherited GetItemsAsync and return null instead of querying when
 * the form id is missing. DuplicateItems reads the source form's stored rows and writes the copies
 * in one batch insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Repositories.Interfaces;
using PageUpX.DataAccess.DataAccessor;

namespace Calnorex.Dorvenia.Repositories
{
    public class CeretraceFormElementRepository : BaseUserCompanyRepository<CeretraceFormElementEntity, string>
        , ICeretraceFormElementRepository
    {
        public CeretraceFormElementRepository(IPuxSimpleDataAccessor<CeretraceFormElementEntity, string> puxDataAccess)
            : base(puxDataAccess)
        {
        }

        public async Task<IEnumerable<CeretraceFormElementEntity>> GetCeretraceElements(int stepNumber, long? ceretraceCalnorexId)
        {
            // A null form id gives null rather than an empty sequence, so callers must check for
            // null before enumerating.
            if (ceretraceCalnorexId.HasValue)
                return await this.GetItemsAsync(x => x.StepNumber == stepNumber && x.CeretraceCalnorexId == ceretraceCalnorexId);

            return null;
        }

        public async Task<CeretraceFormElementEntity> GetCeretraceElement(int stepNumber, long? ceretraceCalnorexId, string calnorexId)
        {
            if (ceretraceCalnorexId.HasValue)
            {
                // All three keys are matched, and FirstOrDefault yields null when no row matches
                // or the query returns null.
                var entities = await this.GetItemsAsync(x => x.StepNumber == stepNumber && x.CeretraceCalnorexId == ceretraceCalnorexId && x.CalnorexId == calnorexId);
                return entities?.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Copies every element of the source form into new rows attached to ceretraceCalnorexId;
        /// the source form's rows are read, never changed.
        /// </summary>
        public async Task DuplicateItems(long ceretraceCalnorexId, CeretraceWrapper ceretrace)
        {
            List<CeretraceFormElementEntity> elementsToSave = new List<CeretraceFormElementEntity>();

            foreach (var element in ceretrace.Elements)
            {
                // The lookup uses the source form's CalnorexId, not the new id, and runs one query
                // per element; entity stays null when no stored row exists.
                IEnumerable<CeretraceFormElementEntity> entities = await this.GetItemsAsync(x => x.CalnorexId == element.Id && x.CeretraceCalnorexId == ceretrace.CalnorexId);
                var entity = entities?.FirstOrDefault();

                // Step number and items come from the wrapper element, not from the stored row, so
                // unsaved edits in the wrapper reach the copy.
                elementsToSave.Add(new CeretraceFormElementEntity(ceretraceCalnorexId, element.StepNumber, entity, element.Items));
            }

            // Nothing is inserted until every lookup has finished, so an exception partway through
            // the loop writes no copies.
            await this.InsertItemsAsync(elementsToSave);
        }
    }
}
