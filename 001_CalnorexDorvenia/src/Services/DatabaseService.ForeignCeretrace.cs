/*
 * Copies slip data received from a server into local storage through _ceretraceRepository, and
 * logs outcomes and errors through _puxLogger. SetCeretraceFirstPart gets a new slip id from the
 * repository, stores the slip row, clears its part-1 data and then writes its properties.
 * SetCeretraceSecondPart does the same for part 2, but under an id supplied by the caller, which
 * must already exist. SetCeretraceWrapper stores a full slip row, then walks four groups of form
 * sections, building each section and its items with running positions. The three public methods
 * turn any exception into a logged false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Core.Entities.Extensions;
using Calnorex.Dorvenia.Core.Extensions;
using Calnorex.Dorvenia.Core.Helpers;
using Calnorex.Dorvenia.Model.Base.Enums;
using Calnorex.Dorvenia.Model.DTOs.Base;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Calnorex.Dorvenia.Model.DTOSs;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Model.UI.Converters;
using Calnorex.Dorvenia.Model.UI.OtherClasses;
using Calnorex.Dorvenia.Resx;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Services.Middleware;
using Calnorex.Dorvenia.UI.Helpers;
using Calnorex.Dorvenia.UI.Services;
using Calnorex.Dorvenia.UI.Services.Base;
using Calnorex.Dorvenia.UI.Services.Interfaces;
using Calnorex.Dorvenia.UI.Services.Network.API;
using Calnorex.Dorvenia.UI.Services.Network.RequestProvider;
using PageUpX.Constants;
using PageUpX.DataAccess;
using SQLite;
using PageUpX.Global.Constants;
using PageUpX.Global.Entities.Entities;
using PageUpX.Global.Entities.Entities.Base;
using PageUpX.Global.Entities.Entities.Base.Interface;
using PageUpX.Global.Entities.Wrappers;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Calnorex.Dorvenia.Manager;
using Calnorex.Dorvenia.Manager.Interfaces;
using Calnorex.Dorvenia.Model.DTOs.Down.FileDown;
using Calnorex.Dorvenia.Model.DTOs.Up.FileUp;
using PageUpX.DataAccess.SQLite;

namespace Calnorex.Dorvenia.Services
{
    public partial class DatabaseService : IDatabaseService
    {

        #region Ceretrace

        /// <summary>
        /// Créé ou met à jour une feuille avec un nouvel identifiant BL, puis insère ses propriétés
        /// </summary>
        public async Task<bool> SetCeretraceFirstPart(CeretraceDownDto dto, int harvestYear)
        {

            // Any exception from the repository or the property writer is logged below and
            // reported as false, so callers only ever see a bool from this method.
            try
            {
                // Selects part 1 for both DeleteCeretraceAndChildren and SetCeretraceProperties;
                // SetCeretraceSecondPart uses 2, so the two halves of a slip are cleared and
                // written independently.
                var part = 1;
                // Used only for the log message below; the method's own return value comes from
                // SetCeretraceProperties.
                var result = true;

                // A null dto or a null or empty Properties list writes nothing, fetches no id and
                // still returns true.
                if (dto?.Properties?.Any() ?? false)
                {
                    // The id is fetched only once the dto has properties, and the same id is used
                    // for the slip row, the delete and the property insert that follow.
                    var ceretraceCalnorexId = await _ceretraceRepository.GetAvailableBLCalnorexId();
                    // The slip row must exist before its properties are written under
                    // ceretraceCalnorexId.
                    result = await _ceretraceRepository.InsertOrReplaceItemAsync(
                        new CeretraceEntity(
                            cesiId: ceretraceCalnorexId,
                            ceseHvye: harvestYear,
                            ceretraceEntity: dto
                        ));

                    // Logs the id on success so it can be matched with the later part-2 call that
                    // reuses it.
                    _puxLogger.Info(result ? $"BL inséré ou mis à jour (id:{ceretraceCalnorexId})" : "BL non inséré");

                    //Suppression des infos réponses existantes

                    await DeleteCeretraceAndChildren(ceretraceCalnorexId, part);

                    // Existing part-1 data has just been removed, so the properties written here
                    // replace it rather than adding to it.
                    return await SetCeretraceProperties(dto, part, ceretraceCalnorexId, harvestYear);
                }
                // Empty input counts as success, which lets callers treat "nothing to store" like
                // a stored slip.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged with no message text; only the exception itself is
                // recorded.
                _puxLogger.Error(null, ex);
                // Failure is reported as false; nothing written before the exception is rolled
                // back here.
                return false;
            }
        }

        /// <summary>
        /// Insère les propriétés d'une Ceretrace déjà insérée ou mise à jour
        /// </summary>
        public async Task<bool> SetCeretraceSecondPart(CeretraceDownDto dto, long ceretraceCalnorexId, int harvestYear)
        {
            // Same error contract as the first part: exceptions are logged and become false.
            try
            {
                // Part 2 means the delete and the property write below touch only the second half
                // of the slip, leaving part-1 data from SetCeretraceFirstPart in place.
                var part = 2;

                // Without properties nothing is deleted, so existing part-2 data stays when the
                // server sends an empty list.
                if (dto?.Properties?.Any() ?? false)
                {
                    //Suppression des infos réponses existantes
                    await DeleteCeretraceAndChildren(ceretraceCalnorexId, part);

                    // ceretraceCalnorexId comes from the caller, so the slip must already have been
                    // created, normally by SetCeretraceFirstPart.
                    return await SetCeretraceProperties(dto, part, ceretraceCalnorexId, harvestYear);
                }
                // True with no writes, matching the empty-input rule of the first part.
                return true;

            }
            catch (Exception ex)
            {
                // Logged the same way as in the first part, with no message text.
                _puxLogger.Error(null, ex);
                return false;
            }
        }

        /// <summary>
        /// Fonction qui se charge d'insérer les informations qui proviennent du serveur dans la base interne
        /// </summary>
        public async Task<bool> SetCeretraceWrapper(CeretraceWrapper ceretrace)
        {
            // One try covers the slip row and every section and item, so an exception partway
            // through returns false with earlier writes left in storage.
            try
            {
                // Running position of sections across all four groups, not reset between groups;
                // for example, three stored sections from View3 get 0, 1 and 2, and the first
                // View2 section gets 3.
                int orderElement = 0;
                // Position of items inside one section; it is set back to 0 for each section, so
                // items are numbered per section.
                int order = 0;

                // Form sections are written only when the slip row is stored; the old sections
                // of this slip and type are deleted first, even when there are none yet.
                if ((
                        await _ceretraceRepository.InsertOrReplaceItemAsync(
                            new CeretraceEntity(
                                cesiId: ceretrace.Id,
                                webId: ceretrace.WebId,
                                ceisWebId: ceretrace.IntermedOrOperatorWebId,
                                ceisName: ceretrace.IntermedOrOperatorName,
                                ceisCode: ceretrace.IntermedOrOperatorCode,
                                ceisRcsNumber: ceretrace.IntermedOrOperatorRcsNumber,
                                ceisSiret: ceretrace.IntermedOrOperatorSiret,
                                ceisCountryId: ceretrace.IntermedOrOperatorCountryId,
                                cesiAddress: ceretrace.IntermedOrOperatorAddress,
                                cesiPostCode: ceretrace.IntermedOrOperatorPostCode,
                                cesiCity: ceretrace.IntermedOrOperatorCity,
                                cesiEmail: ceretrace.IntermedOrOperatorEmail,
                                cesiPhone: ceretrace.IntermedOrOperatorPhone,
                                cesiFax: ceretrace.IntermedOrOperatorFax,
                                cesiResponsibleName: ceretrace.IntermedOrOperatorResponsibleName,
                                ceisStjresFollowUp: ceretrace.IntermedOrOperatorStjresFollowUp,
                                ceonWebId: ceretrace.NegociantWebId,
                                ceonName: ceretrace.NegociantName,
                                ceonCode: ceretrace.NegociantCode,
                                ceonRcsNumber: ceretrace.NegociantRcsNumber,
                                ceonResponsibleName: ceretrace.NegociantResponsibleName,
                                ceonStjresFollowUp: ceretrace.NegociantStjresFollowUp,
                                ceonAutharizationNumber: ceretrace.NegociantAutharizationNumber,
                                cexnWebId: ceretrace.ExporterWebId,
                                cexnName: ceretrace.ExporterName,
                                cexnCode: ceretrace.ExporterCode,
                                cexnRcsNumber: ceretrace.ExporterRcsNumber,
                                cexnSiret: ceretrace.ExporterSiret,
                                cexnCountryId: ceretrace.ExporterCountryId,
                                cesiPostTown: ceretrace.ConsigneeTown,
                                cesiConsignee: ceretrace.ConsigneeName,
                                cexnAddress: ceretrace.ExporterAddress,
                                cexnPostCode: ceretrace.ExporterPostCode,
                                cexnCity: ceretrace.ExporterCity,
                                cexnEmail: ceretrace.ExporterEmail,
                                cexnPhone: ceretrace.ExporterPhone,
                                cexnFax: ceretrace.ExporterFax,
                                cexnOeNumber: ceretrace.ExporterOeNumber,
                                cexnResponsibleName: ceretrace.ExporterResponsibleName,
                                cexnStjresFollowUp: ceretrace.ExporterStjresFollowUp,
                                cexnAutharizationNumber: ceretrace.ExporterAutharizationNumber,
                                cexnControled: ceretrace.ExporterControled,
                                cextWebId: ceretrace.CeremonialTermPromoterWebId,
                                cextName: ceretrace.CeremonialTermPromoterName,
                                cextCode: ceretrace.CeremonialTermPromoterCode,
                                cextRcsNumber: ceretrace.CeremonialTermPromoterRcsNumber,
                                cextSiret: ceretrace.CeremonialTermPromoterSiret,
                                cextCountryId: ceretrace.CeremonialTermPromoterCountryId,
                                cextAddress: ceretrace.CeremonialTermPromoterAddress,
                                cextPostCode: ceretrace.CeremonialTermPromoterPostCode,
                                cextCity: ceretrace.CeremonialTermPromoterCity,
                                cextEmail: ceretrace.CeremonialTermPromoterEmail,
                                cextPhone: ceretrace.CeremonialTermPromoterPhone,
                                cextFax: ceretrace.CeremonialTermPromoterFax,
                                cextOeNumber: ceretrace.CeremonialTermPromoterOeNumber,
                                cextResponsibleName: ceretrace.CeremonialTermPromoterResponsibleName,
                                cextStjresFollowUp: ceretrace.CeremonialTermPromoterStjresFollowUp,
                                cextAutharizationNumber: ceretrace.CeremonialTermPromoterAutharizationNumber,
                                ceseHvye: ceretrace.HarvestYear,
                                cesePrint: ceretrace.PrintToExpedition,
                                cesePart: ceretrace.CeretracePart,
                                cese: ceretrace.CeretraceExp,
                                cesiNumbersBl: ceretrace.BlIntermedOrOperatorNumber,
                                cesiNbreDemInpuBl: ceretrace.BlIntermedOrOperatorInputRequestNumber,
                                cesiRequestInpuDateBl: ceretrace.BlIntermedOrOperatorInputRequestDate,
                                cesiRequestInpuResultBl: (int)ceretrace.BlIntermedOrOperatorInputRequestResult,
                                cesiRequestInpuRejectionBl: ceretrace.BlIntermedOrOperatorInputRequestRejection,
                                cesiTypeBl: ceretrace.BlIntermedOrOperatorType,
                                cesiStateBl: ceretrace.BlIntermedOrOperatorState,
                                cesiConcernedByExpertiseBl: ceretrace.BlIntermedOrOperatorIsConcernedByExpertise,
                                cesiControlledBl: ceretrace.BlIntermedOrOperatorControled,
                                cexnVolume: ceretrace.ExporterVolume,
                                cexnCopyBl: ceretrace.ExporterNumberOfCopies,
                                cexnObservation: ceretrace.Observation,
                                cesiFinalNumberBl: ceretrace.BlIntermedOrOperatorFinalNumber,
                                cesiOutputRequestController: ceretrace.OutputRequestController,
                                cesiOutputRequestProcessingDate: ceretrace.OutputRequestProcessingDate,
                                cesiInventoryProcessingIp: ceretrace.OutputRequestProcessingIp,
                                cesiLocalPath: ceretrace.LocalPath,
                                cesiWebSynchronized: ceretrace.WebSynchronized,
                                cesiManualAssignment: ceretrace.ManualAssignment,
                                cesFirstPart: ceretrace.FirstPartOfFormFilled,
                                cesCounter: ceretrace.Counter,
                                cesInited: ceretrace.Inited,
                                cesCreationDateTime: ceretrace.CreationDateTime,
                                cesReferencedAndValidatedByAgent: ceretrace.ReferencedAndValidatedByAgent,
                                cesReferencedAndValidatedByAgentController: ceretrace.StjresFollowUp,
                                cesReferencedAndValidatedByAgentDate: ceretrace.ReferencedAndValidatedByAgentDate,
                                cesReferencedAndValidatedByAgentIp: ceretrace.ReferencedAndValidatedByAgentIp,
                                cesRejectAgentReport: ceretrace.RejectAgentReport,
                                cesNegociantControlingOperation: ceretrace.NegociantControlingOperation,
                                cesShowForm: ceretrace.ShowForm,
                                cesCessionNumberOnArrival: ceretrace.CessionNumberOnArrival,
                                cesCessionDateOnArrival: ceretrace.CessionDateOnArrival,
                                cesCessionIpOnArrival: ceretrace.CessionIpOnArrival,
                                cesManuallyClosed: ceretrace.ManuallyClosed,
                                cesUnarchivedDate: ceretrace.UnarchivedDate,
                                cesUnarchivedIP: ceretrace.UnarchivedIP,
                                cesTreatmentOutsideAgent: ceretrace.TreatmentOutsideAgent

                            )))
                    && (await _ceretraceRepository.DeleteCeretraceFormElementEntity(ceretrace.Id, ceretrace.BlIntermedOrOperatorType)) >= 0)
                {

                    // Forms of type CERFORM_IARI read their sections from
                    // CeretraceFormViewWrapperOut, all other types from CeretraceFormViewWrapper;
                    // only the first entry is used, and an empty list gives null, which makes
                    // every group below be skipped.
                    var ceretraceFirstFormViewTemplateWrapper = ceretrace.BlIntermedOrOperatorType == (int)CERFormEnum.CERFORM_IARI ? ceretrace.CeretraceFormViewWrapperOut.FirstOrDefault() : ceretrace.CeretraceFormViewWrapper.FirstOrDefault();

                    // Groups are handled in a fixed order, View3, View2, View1 and then
                    // FieldsetsToString, and that order decides the orderElement values the
                    // sections receive.
                    var fieldsetsToIntBylanguageIdVie3 = ceretraceFirstFormViewTemplateWrapper?.FieldsetsToIntBylanguageIdView3;
                    // A null wrapper or a null or empty dictionary skips the whole group without
                    // touching orderElement.
                    if (fieldsetsToIntBylanguageIdVie3?.Any() ?? false)
                    {
                        // Only the dictionary values are used; the keys play no part in what is
                        // stored.
                        foreach (var item3 in fieldsetsToIntBylanguageIdVie3.Values)
                        {

                            // Old items of this section are deleted before new ones go in, even
                            // when there are none yet.
                            if (await SetCeretraceFormElement(item: item3, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, orderElement: orderElement) is CeretraceFormElementEntity item3_2
                                    && (await _ceretraceRepository.DeleteCeretraceFormElementItemEntity(elementEntity: item3_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType)) >= 0)
                            {

                                // Items of each section start again at position 0.
                                order = 0;

                                // Items are written only when Items is a
                                // List<FormViewItemWrapper>; when it is null or another collection
                                // type, the section still counts toward orderElement but has no
                                // items.
                                if (item3.Items is List<FormViewItemWrapper> l)
                                    foreach (var item4 in l)
                                    {

                                        // The item is built with the current order, and order
                                        // advances only when the insert reports more than zero
                                        // rows; for items A, B and C where B fails, A gets 0 and C
                                        // gets 1, so no gap is left.
                                        if (await SetCeretraceFormElementItem(item: item4, elementEntity: item3_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, order: order) is CeretraceFormElementItemEntity elementItemEntity
                                            && await _ceretraceRepository.InsertOrReplaceItemAsync(elementItemEntity) > 0)
                                        {
                                            // Counting only stored items keeps the positions of a
                                            // section contiguous.
                                            order++;
                                        }

                                    }

                                // Advances only for sections that were built and whose old items
                                // were cleared, so a section failing those checks takes no
                                // position.
                                orderElement++;

                            }
                        }

                    }

                    // Second group, handled exactly like View3; its sections continue the
                    // numbering left by the View3 group.
                    var fieldsetsToIntBylanguageIdVie2 = ceretraceFirstFormViewTemplateWrapper?.FieldsetsToIntBylanguageIdView2;
                    if (fieldsetsToIntBylanguageIdVie2?.Any() ?? false)
                    {
                        foreach (var item2 in fieldsetsToIntBylanguageIdVie2.Values)
                        {

                            // The pattern match works as a null check on the built section; the
                            // delete must report zero or more rows before any item of this section
                            // is written.
                            if (await SetCeretraceFormElement(item: item2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, orderElement: orderElement) is CeretraceFormElementEntity item2_2
                                    && (await _ceretraceRepository.DeleteCeretraceFormElementItemEntity(elementEntity: item2_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType)) >= 0)
                            {

                                // Item numbering restarts for this section, whatever the previous
                                // group reached.
                                order = 0;

                                // Same list-type rule as in the first group: other collection
                                // types or null give a section without items.
                                if (item2.Items is List<FormViewItemWrapper> l)
                                    foreach (var item3 in l)
                                    {

                                        // Each item is linked to its section through the section
                                        // built above, and it is kept only when the insert reports
                                        // at least one row.
                                        if (await SetCeretraceFormElementItem(item: item3, elementEntity: item2_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, order: order) is CeretraceFormElementItemEntity elementItemEntity
                                            && await _ceretraceRepository.InsertOrReplaceItemAsync(elementItemEntity) > 0)
                                        {
                                            // Only stored items move the position on.
                                            order++;
                                        }
                                    }

                                // The shared counter continues into the View1 group below.
                                orderElement++;

                            }
                        }

                    }

                    // Third group, read from FieldsetsToIntBylanguageIerqueMatiereView1 but
                    // otherwise handled like the two groups above.
                    var fieldsetsToIntBylanguageIdVie1 = ceretraceFirstFormViewTemplateWrapper?.FieldsetsToIntBylanguageIerqueMatiereView1;
                    if (fieldsetsToIntBylanguageIdVie1?.Any() ?? false)
                    {
                        foreach (var item1 in fieldsetsToIntBylanguageIdVie1.Values)
                        {

                            // Clearing a section's old items before inserting keeps a repeated
                            // sync of the same slip from adding the items twice.
                            if (await SetCeretraceFormElement(item: item1, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, orderElement: orderElement) is CeretraceFormElementEntity item1_2
                                    && (await _ceretraceRepository.DeleteCeretraceFormElementItemEntity(elementEntity: item1_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType)) >= 0)
                            {

                                // Items of each View1 section are numbered from 0.
                                order = 0;

                                // Items are written only for a List<FormViewItemWrapper>, as in
                                // the other groups.
                                if (item1.Items is List<FormViewItemWrapper> l)
                                    foreach (var item2 in l)
                                    {
                                        // A failed insert does not move order on, so the next item
                                        // takes the same position.
                                        if (await SetCeretraceFormElementItem(item: item2, elementEntity: item1_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, order: order) is CeretraceFormElementItemEntity elementItemEntity
                                            && await _ceretraceRepository.InsertOrReplaceItemAsync(elementItemEntity) > 0)
                                        {
                                            // Counts only items that were stored.
                                            order++;
                                        }
                                    }

                                // Sections from this group continue the shared numbering before
                                // the string-keyed group.
                                orderElement++;
                            }

                        }

                    }

                    // Last group; its sections take the highest orderElement values of the slip.
                    var fieldsetsToString = ceretraceFirstFormViewTemplateWrapper?.FieldsetsToString;

                    // Null or empty skips this group, and then no more sections are written.
                    if (fieldsetsToString?.Any() ?? false)
                    {
                        // Same steps as the other groups: build the section, clear its old items,
                        // then store its items in order.
                        foreach (var item in fieldsetsToString.Values)
                        {
                            // The section must be built and its old items cleared with a result of
                            // zero or more before its items are written.
                            if (await SetCeretraceFormElement(item: item, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, orderElement: orderElement) is CeretraceFormElementEntity item_2
                                    && (await _ceretraceRepository.DeleteCeretraceFormElementItemEntity(elementEntity: item_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType)) >= 0)
                            {

                                // Per-section item numbering starts at 0 here too.
                                order = 0;

                                // Items are written only for a List<FormViewItemWrapper>.
                                if (item.Items is List<FormViewItemWrapper> l)
                                    foreach (var item1 in l)
                                    {
                                        // Each item carries the slip id, the form type and its
                                        // position within this section.
                                        if (await SetCeretraceFormElementItem(item: item1, elementEntity: item_2, ceretraceId: ceretrace.Id, ceretraceType: ceretrace.BlIntermedOrOperatorType, order: order) is CeretraceFormElementItemEntity elementItemEntity
                                            && await _ceretraceRepository.InsertOrReplaceItemAsync(elementItemEntity) > 0)
                                        {

                                            // Only items whose insert reported rows advance the
                                            // position.
                                            order++;
                                        }
                                    }

                                // Final increment; the counter is local, so it is not carried over
                                // to the next call.
                                orderElement++;

                            }
                        }

                    }

                }


            }
            catch (Exception ex)
            {
                // Any failure in the slip row or in any section or item lands here and is logged
                // with no message text.
                _puxLogger.Error(null, ex);
                // Writes done before the exception remain stored.
                return false;
            }

            // Also reached when the slip insert or the section delete condition is false; then no
            // sections are written but the method still returns true.
            return true;
        }

        /// <summary>
        /// Fonction qui s'execute avant que l'on crée un CeretraceFormElementItemEntity à partir d'un FormViewItemWrapper
        /// </summary>
        private async Task<CeretraceFormElementItemEntity> SetCeretraceFormElementItem(FormViewItemWrapper item, CeretraceFormElementEntity elementEntity, long ceretraceId, int ceretraceType, int order)
        {
            // Nothing is awaited; the async signature only lets callers await this like other
            // steps, and the entity is built synchronously.
            await Task.CompletedTask;
            // formElementId comes from the section's CecriId, which links the item to its section,
            // and position is the running item order chosen by the caller.
            return new CeretraceFormElementItemEntity(itemEntity: item, formElementId: elementEntity.CecriId, ceretraceId: ceretraceId, ceretraceType: ceretraceType, position: order);
        }

        /// <summary>
        /// Fonction qui s'execute avant que l'on crée un CeretraceFormElementEntity à partir d'un FormViewWrapper
        /// </summary>
        private async Task<CeretraceFormElementEntity> SetCeretraceFormElement(FormViewWrapper item, long ceretraceId, int ceretraceType,int orderElement)
        {
            // Copies the section's translation key, name, value and visibility fields, including
            // the visibility buffer, and tags the section with the slip id and form type;
            // orderElement is passed positionally as the last argument.
            var elementEntity = new CeretraceFormElementEntity(
                                                    nameTranslationKey: item.NameTranslationKey,
                                                    nameReactiveProperty: item.Name,
                                                    valueReactiveProperty: item.Value,
                                                    visibilityReactiveProperty: item.Visibility,
                                                    visibilityReactivePropertyBuffer: item.VisibilityBuffer,
                                                    ceretraceId: ceretraceId,
                                                    ceretraceType: ceretraceType, orderElement);

            // No asynchronous work happens here; the awaited completed task only fits the async
            // signature.
            await Task.CompletedTask;
            // The entity is returned without being inserted; the caller uses it to clear old items
            // and to link new ones through its id.
            return elementEntity;
        }
        #endregion

    }
}
