using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    /// <summary>
    /// Holds the entered quantity, surface and yield of an offer as text, flags which ones are
    /// missing, and recomputes option totals and final prices whenever the quantity changes.
    /// </summary>
    public class OfferDetailsWrapper : ReactiveObject
    {
        private string _quantity;
        private bool _isQuantityMissing;
        private string _surface;
        private bool _isSurfaceMissing;
        private string _yield;
        private bool _isYieldMissing;
        private double _optionValues;
        private string _surfaceYieldLabel;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="details">Définition de l'offre.</param>
        /// <param name="prices">Liste des prix possible pour l'offre.</param>
        /// <param name="formElements">Liste des éléments de formulaires possibles.</param>
        public OfferDetailsWrapper(OfferDetailsEntity details, IEnumerable<OfferPriceWrapper> prices, IEnumerable<FormViewWrapper> formElements)
        {
            Details = details;
            // A null or empty input gives an empty collection, so Calculate and GetQuantity can
            // enumerate without null checks.
            Prices = prices?.Any() == true ? new ObservableCollection<OfferPriceWrapper>(prices) : new ObservableCollection<OfferPriceWrapper>();
            FormElements = formElements?.Any() == true ? new ObservableCollection<FormViewWrapper>(formElements) : new ObservableCollection<FormViewWrapper>();
            IsQuantityMissing = false;
            // Calculate runs before any quantity is set, so each price starts at its base price
            // plus the options already selected.
            this.Calculate();
            this.RefreshSurfaceYieldLabel();
        }

        /// <summary>
        /// Retourne la définition de l'offre.
        /// </summary>
        public OfferDetailsEntity Details { get; set; }

        /// <summary>
        /// Retourne la liste des prix possible pour l'offre.
        /// </summary>
        public ObservableCollection<OfferPriceWrapper> Prices { get; set; }

        /// <summary>
        /// Retourne la liste des éléments de formulaires possibles.
        /// </summary>
        public ObservableCollection<FormViewWrapper> FormElements { get; set; }

        /// <summary>
        /// Retourne ou définit la quantité pour l'offre.
        /// </summary>
        public string Quantity
        {
            get => this._quantity;
            set
            {
                // The missing flag is only cleared here and never set, so raising it is left to
                // whoever validates the form.
                this.RaiseAndSetIfChanged(ref this._quantity, value, nameof(Quantity));
                if (!string.IsNullOrEmpty(this._quantity))
                {
                    if (this.IsQuantityMissing)
                        this.IsQuantityMissing = false;
                    // ConvertedQuantity keeps its previous value when the text is cleared, because
                    // it is only updated for non-empty input.
                    this.ConvertedQuantity = this.GetQuantity();
                }
                // Prices are recomputed even when the quantity is emptied, but the %QTE% label
                // then keeps its last formatted value.
                this.Calculate();
            }
        }

        /// <summary>
        /// Retourne ou définit si la quantité est manquant.
        /// </summary>
        public bool IsQuantityMissing
        {
            get => this._isQuantityMissing;
            set => this.RaiseAndSetIfChanged(ref this._isQuantityMissing, value, nameof(IsQuantityMissing));
        }

        /// <summary>
        /// Retourne la quantité converti depuis un decimal avec virgule.
        /// </summary>
        public double? ConvertedQuantity { get; set; }

        /// <summary>
        /// Retourne ou définit la surface pour l'offre.
        /// </summary>
        public string Surface
        {
            get => this._surface;
            set
            {
                this.RaiseAndSetIfChanged(ref this._surface, value, nameof(Surface));
                // The label refreshes before the missing flag and ConvertedSurface are updated; it
                // reads the Surface text through GetQuantity and not the converted value.
                this.RefreshSurfaceYieldLabel();
                if (!string.IsNullOrEmpty(this._surface))
                {
                    if (this.IsSurfaceMissing)
                        this.IsSurfaceMissing = false;
                    // The comma is read as a decimal separator, so the parse does not depend on
                    // the current culture.
                    if (double.TryParse(this._surface.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
                        this.ConvertedSurface = val;
                }
            }
        }

        /// <summary>
        /// Retourne ou définit si la surface est manquant.
        /// </summary>
        public bool IsSurfaceMissing
        {
            get => this._isSurfaceMissing;
            set => this.RaiseAndSetIfChanged(ref this._isSurfaceMissing, value, nameof(IsSurfaceMissing));
        }

        /// <summary>
        /// Retourne la surface convertie.
        /// </summary>
        public double? ConvertedSurface { get; set; }

        /// <summary>
        /// Retourne ou définit le rendement pour l'offre.
        /// </summary>
        public string Yield
        {
            get => this._yield;
            set
            {
                this.RaiseAndSetIfChanged(ref this._yield, value, nameof(Yield));
                // Same ordering as Surface: the label is rebuilt from the raw Yield text before
                // the conversion runs.
                this.RefreshSurfaceYieldLabel();
                if (!string.IsNullOrEmpty(this._yield))
                {
                    if (this.IsYieldMissing)
                        this.IsYieldMissing = false;
                    if (double.TryParse(this._yield, out var val))
                        this.ConvertedYield = val;
                }
            }
        }

        /// <summary>
        /// Retourne ou définit si le rendement est manquant.
        /// </summary>
        public bool IsYieldMissing
        {
            get => this._isYieldMissing;
            set => this.RaiseAndSetIfChanged(ref this._isYieldMissing, value, nameof(IsYieldMissing));
        }

        /// <summary>
        /// Retourne le rendement converti.
        /// </summary>
        public double? ConvertedYield { get; set; }

        /// <summary>
        /// Retourne ou définit la valeur en prix des options.
        /// </summary>
        public double OptionValues
        {
            get => this._optionValues;
            set
            {
                this.RaiseAndSetIfChanged(ref this._optionValues, value, nameof(OptionValues));
            }
        }

        /// <summary>
        /// Retourne le libellé affiché sous les champs pour la surface et le rendement.
        /// </summary>
        public string SurfaceYieldLabel
        {
            get => this._surfaceYieldLabel;
            set => this.RaiseAndSetIfChanged(ref this._surfaceYieldLabel, value, nameof(SurfaceYieldLabel));
        }

        /// <summary>
        /// Calcul les prix en fonction des options disponibles.
        /// </summary>
        public void Calculate()
        {
            // On calcule le montant des options.
            this.OptionValues = this.FormElements.SelectMany(x => x.Items)?.Where(x => x.IsSelected)?.Sum(x => x.Value ?? 0) ?? 0;

            // ... et on applique la valeur aux prix.
            this.Prices.Select(x =>
                {
                    // For example, BasePrice 200 with options 5 and 3 selected gives FinalPrice
                    // "208"; a missing BasePrice counts as 0.
                    x.FinalPrice = string.Format("{0}", x.Entity.BasePrice.GetValueOrDefault() + this.OptionValues);
                    x.FinalCalculatedPrice = x.Entity.BasePrice.GetValueOrDefault() + this.OptionValues;
                    if (x.Entity.BasePriceMini.HasValue)
                        x.BasePriceMini = (x.Entity.BasePriceMini ?? x.Entity.BasePrice) + this.OptionValues;
                    if (x.Entity.BasePriceMaxi.HasValue)
                        x.BasePriceMaxi = (x.Entity.BasePriceMaxi ?? x.Entity.BasePrice) + this.OptionValues;
                    // The comma is replaced by a dot before parsing, so the result does not depend
                    // on the current culture's decimal separator.
                    if (!string.IsNullOrEmpty(this.Quantity) && double.TryParse(this.Quantity?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
                        x.FormattedFinalePriceLabel = x.Entity.FinalePriceLabel.Replace("%QTE%", string.Format("{0}", ((x.Entity.Percent ?? 100) / 100) * result));
                    return x;
                })
                .ToList();
        }

        /// <summary>
        /// Retourna la quanité en fonction des valeurs suivant le fait que l'offre utilise ou non la surface/rendement.
        /// </summary>
        /// <returns>La quantité converti.</returns>
        public double? GetQuantity()
        {
            double? quantity = null;
            // With surface/yield, quantity = surface × yield; for example, 12 × 7.5 = 90.
            if (this.Details.HaveSurfaceRendement)
            {
                if (double.TryParse(this.Surface?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out var nSurface) && double.TryParse(this.Yield?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out var nYield))
                    quantity = nSurface * nYield;
            }
            else
            {
                if (double.TryParse(this.Quantity?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out var nQuantity))
                    quantity = nQuantity;
            }
            return quantity;
        }

        /// <summary>
        /// Réactualise le libellé de la surface/rendement.
        /// </summary>
        private void RefreshSurfaceYieldLabel()
        {
            // A quantity that cannot be computed is shown as 0T.
            this.SurfaceYieldLabel = string.Format("Soit une quantité de {0}T", this.GetQuantity() ?? 0);
        }
    }
}
