/*
 * Turns one contract entity into display strings and flags for a list row, and also holds a detail
 * entity that is assigned later. Assigning Details is the only change that raises a notification.
 * Its setter then copies four detail fields into plain properties, so those match Details only
 * when it is set through the setter. Missing colors fall back to a dark grey hex value.
 */
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;

using System;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class AgriContractGroupItemEntityWrapper : ReactiveObject
    {
        private ContractDetailEntity _details;

        /// <summary>
        /// The item must not be null, because every field is read from it. LabelRow3 feeds both
        /// SubTitle and LabeLRow3, while the column split reads the separate LabelAgriRow3 field.
        /// </summary>
        public AgriContractGroupItemEntityWrapper(ContractEntity item, bool isBottomSheetAvailable)
        {
            PriceLabel = item.PriceLabel;
            Label = item.Label;
            ContractQtyLabel = item.ContractQtyLabel;
            SubTitle = item.LabelRow3;
            Recolte = item.HarvestYear;
            IsPriceRed = item.RedPrice;
            ContractId = item.Id;
            IsBottomSheetAvailable = isBottomSheetAvailable;
            CalnorexContractId = item.CalnorexId;
            LabeLRow3 = item.LabelRow3;
            DateLabel = item.DateLabel;
            GetColumnForRow3(item);
            Comments = item.DetailComments;
            // Each color falls back to "#424242" only when the entity value is null; an empty
            // string is kept as it is.
            LabelColor = item.LabelColor ?? "#424242";
            PriceLabelColor = item.PriceLabelColor ?? "#424242";
        }

        /// <summary>
        /// Splits the semicolon separated row-three label into three columns. Nothing is set when
        /// the label is null or empty. A label with fewer than two semicolons leaves the missing
        /// columns null, and extra segments are ignored. For example, "a;b;c;d" gives
        /// "a", "b" and "c".
        /// </summary>
        private void GetColumnForRow3(ContractEntity item)
        {
            if (!string.IsNullOrEmpty(item.LabelAgriRow3))
            {
                var columns = item.LabelAgriRow3.Split(';');
                Row3Column1 = columns[0];
                Row3Column2 = columns.Length > 1 ? columns[1] : null;
                Row3Column3 = columns.Length > 2 ? columns[2] : null;
            }
        }

        public string PriceLabel { get; set; }

        public string PriceLabelColor { get; set; }

        public string Label { get; set; }

        public string LabelColor { get; set; }

        public string ContractQtyLabel { get; set; }

        public string SubTitle { get; set; }

        public string LabeLRow3 { get; set; }

        public string DateLabel { get; set; }

        public long Recolte { get; set; }

        public bool IsPriceRed { get; set; }

        public string ContractId { get; set; }

        public long CalnorexContractId { get; set; }

        public bool IsBottomSheetAvailable { get; set; }

        public string Row3Column1 { get; set; }

        public string Row3Column2 { get; set; }

        public string Row3Column3 { get; set; }

        public string Comments { get; set; }

        public ContractDetailEntity Details
        {
            get => _details;
            set
            {
                // The notification fires before the copy, so a subscriber reacting to Details
                // still sees the old alert, price, quantity and comment values. The copy also runs
                // when the value is unchanged.
                this.RaiseAndSetIfChanged(ref _details, value);
                SetDetailProperties();
            }
        }

        private void SetDetailProperties()
        {
            // When Details is null, all four derived labels become null rather than keeping their
            // earlier values.
            AlertLabel = Details?.Alert;
            FormattedPrice = Details?.Price;
            FormattedQuantity = Details?.Quantity;
            CommentLabel = Details?.Comment;
        }

        public string AlertLabel { get; set; }

        public string FormattedPrice { get; set; }

        public string FormattedQuantity { get; set; }

        public string CommentLabel { get; set; }
    }
}
