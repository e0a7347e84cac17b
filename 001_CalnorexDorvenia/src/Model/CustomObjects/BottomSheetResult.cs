/*
 * Carries what a bottom sheet returns: a result value, plus an optional action id and objective
 * entity.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Base;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    public class BottomSheetResult
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public BottomSheetResult(BottomSheetEnumResult result, long? actionId = null, BaseObjectifEntity objectifEntity = null)
        {
            Result = result;
            // ActionId and ObjectifEntity stay null unless passed, so callers should check them
            // before use.
            ActionId = actionId;
            ObjectifEntity = objectifEntity;
        }

        /// <summary>
        /// Résultat
        /// </summary>
        public BottomSheetEnumResult Result { get; set; }

        /// <summary>
        /// Id de l'action
        /// </summary>
        public long? ActionId { get; set; }

        /// <summary>
        /// Objectif
        /// </summary>
        public BaseObjectifEntity ObjectifEntity { get; set; }
    }
}
