/*
 * Backs a page where the user subscribes to an offer for one company within an action.
 * InitializeAsync reads the ids and company name from the navigation parameters, takes the page
 * title from the action name and loads the offer details from the local database. The quantity
 * commands change Item.Quantity while keeping it inside the offer's minimum and maximum.
 * Validation runs four checks in a fixed order, and the first one that fails shows an error dialog
 * and stops. Once all four pass, the offer is posted through the request service and the app moves
 * to the summary page. The shared IsBusy flag gates every command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels.Base;
using Calnorex.Dorvenia.Views.CustomViews.FormViews;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ViewModels
{
    public class OfferSubscriptionViewModel : ViewModelFormBase
    {
        #region Members
        /// <summary>
        /// The ids and the company name are set once in InitializeAsync and reused later, both for
        /// posting the offer and for the summary page's navigation parameters.
        /// </summary>
        long _actionId;
        long _offerId;
        long _companyId;
        string _companyName;
        OfferDetailsWrapper _item;
        ObservableCollection<string> _items;
        ObservableCollection<FormViewWrapper> _formItems;
        bool _isFormVisible;
        /// <summary>
        /// Stays false unless the navigation parameters carry an isFromOffer entry.
        /// </summary>
        bool _isFromOffer = false;
        #endregion

        #region Ctor
        public OfferSubscriptionViewModel(
            INavigationService navigationService, 
            IAlertDialogService alertDialogService, 
            IDatabaseService databaseService,
            PageUpX.Core.Log.IPuxLogger puxLogger,
            IRequestService requestService,
            ISyncService syncService,
            Helpers.Interfaces.IPreferencesHelper preferencesHelper) 
            : base(navigationService, alertDialogService, databaseService, puxLogger, requestService, syncService, preferencesHelper)
        {
            //init commands
            OnMaxQuantityCommand = new DelegateCommand(async () => await ExecuteOnMaxQuantityCommand());
            // The parameter is expected to be "moins" or "plus"; any other value leaves the
            // quantity unchanged.
            OnStepQuantityCommand = new DelegateCommand<string>(async (param) => await ExecuteOnStepQuantityCommand(param));
            OnCancelCommand = new DelegateCommand(async () => await ExecuteOnCancelCommand());
            OnValidateCommand = new DelegateCommand(async () => await ExecuteOnValidateCommand());
        }

        #endregion

        #region Override Methods
        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                // IsBusy is raised before the base initialisation, so commands tapped while data
                // loads are dropped. The form stays hidden until the finally block.
                IsBusy = true;
                IsFormVisible = false;
                await base.InitializeAsync(parameters);
                //sets navigation params
                _actionId = parameters.GetValue<long>("actionId");
                _companyId = parameters.GetValue<long>("companyId");
                _offerId = parameters.GetValue<long>("offerId");
                _companyName = parameters.GetValue<string>("companyName");

                // TryGetValue is used so that a missing entry keeps the default of false instead
                // of throwing.
                if (parameters.TryGetValue<bool>("isFromOffer", out bool isFromOffer)) _isFromOffer = isFromOffer;

                //sets field values
                Title = await DatabaseService.GetActionName(_actionId);
                // SubTitle is only overwritten when a company name was actually passed.
                if (!string.IsNullOrEmpty(_companyName)) SubTitle = _companyName;
                await InitializeForm();
            }
            catch (Exception e)
            {
                // A loading failure is logged and swallowed. The finally block still clears IsBusy
                // and makes the form visible.
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
                IsFormVisible = true;
            }
        }
        #endregion

        #region properties
        public OfferDetailsWrapper Item
        {
            get => _item;
            set => this.RaiseAndSetIfChanged(ref _item, value);
        }

        public ObservableCollection<string> Items
        {
            get => _items;
            set => this.RaiseAndSetIfChanged(ref _items, value);
        }

        public ObservableCollection<FormViewWrapper> FormItems
        {
            get => _formItems;
            set
            {
                this.RaiseAndSetIfChanged(ref _formItems, value);
            }
        }

        public bool IsFormVisible
        {
            get => _isFormVisible;
            set => this.RaiseAndSetIfChanged(ref _isFormVisible, value);
        }
        #endregion

        #region Commands

        //maxQuantity
        public DelegateCommand OnMaxQuantityCommand { get; private set; }
        async Task ExecuteOnMaxQuantityCommand()
        {
            // The IsBusy guard drops taps while another command or the initialisation is
            // running. Every command resets IsBusy in finally, so an exception does not leave
            // the page locked.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // QuantityMaxi is nullable. When it has no value, the interpolation produces an
                // empty string, which the completeness check later flags as a missing quantity.
                Item.Quantity = $"{Item.Details.QuantityMaxi}";
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        //stepQuantity
        public DelegateCommand<string> OnStepQuantityCommand { get; private set; }
        async Task ExecuteOnStepQuantityCommand(string param)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // If the offer defines no modification step, .Value throws. The exception is
                // logged and the quantity stays as it was.
                var step = Item.Details.ModificationStep.Value;
                var quantity = 0d;
                // An empty or unparsable quantity is treated as 0 before stepping.
                if (string.IsNullOrEmpty(Item.Quantity) || !double.TryParse(Item.Quantity, out quantity))
                    quantity = 0d;
                switch (param)
                {
                    case "moins":
                        // With quantity 5, step 2 and minimum 4, the result 5 - 2 = 3 is not above
                        // 4, so the quantity snaps to 4. Landing exactly on the minimum also takes
                        // this branch, with the same result. A null minimum counts as 0.
                        if (quantity - step <= Item.Details.QuantityMini.GetValueOrDefault())
                        {
                            Item.Quantity = $"{Item.Details.QuantityMini.GetValueOrDefault()}";
                            break;
                        }
                        Item.Quantity = $"{quantity - step}";
                        break;
                    case "plus":
                        // A null maximum means there is no upper bound. With quantity 9, step 2
                        // and maximum 10, the sum 11 is at least 10, so the quantity becomes 10.
                        var maxi = Item.Details.QuantityMaxi != null ? quantity + step >= Item.Details.QuantityMaxi.Value : false;
                        if (maxi)
                            Item.Quantity = $"{Item.Details.QuantityMaxi.Value}";
                        else
                            Item.Quantity = $"{quantity + step}";
                        break;
                }
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        //cancel
        public DelegateCommand OnCancelCommand { get; private set; }
        async Task ExecuteOnCancelCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // IsBusy is cleared in finally even after navigation leaves the page.
                await NavigationService.GoBackAsync();
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        //validate
        public DelegateCommand OnValidateCommand { get; private set; }
        async Task ExecuteOnValidateCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // The checks run in this order and each one shows its own dialog. A failing check
                // returns early, and finally still clears IsBusy.
                if (!await IsCompleted()) return;
                if (!await IsFormatValide()) return;
                if (!await IsQuantityValide()) return;
                if (!await IsFinalPricesValide()) return;
                // Item is posted with the company and action ids kept from initialisation. If
                // CheckForApiResult returns false, the method stops before navigating.
                var result = await _requestService.SendOfferPostValidation(Item, _companyId, _actionId);
                if (!await CheckForApiResult(result, null, false)) return;
                var navParams = new NavigationParameters();
                // The summary page receives the API result together with the same offer and
                // context values that this page received.
                navParams.Add("result", result.Result);
                navParams.Add("offer", Item);
                navParams.Add("companyId", _companyId);
                navParams.Add("companyName", _companyName);
                navParams.Add("actionId", _actionId);
                await NavigationService.NavigateAsync("OfferSubscriptionSummaryPage", navParams);
            }
            catch (Exception e)
            {
                LoggerService.Error(null, e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Methods
        protected override void Calculate()
        {
            // The recalculation is delegated entirely to the offer wrapper.
            Item.Calculate();
        }

        async Task InitializeForm()
        {
            // The form wrappers are copied into a new collection ordered by Position. The
            // validation methods set their missing flags on these wrappers.
            Item = await DatabaseService.GetOfferDetails(_offerId);
            FormItems = new ObservableCollection<FormViewWrapper>(Item.FormElements.OrderBy(x => x.Position));
        }

        async Task<bool> IsCompleted()
        {

            // The single & is deliberate: it does not short-circuit, so all three checks run and
            // every missing field is flagged, not just those in the first failing group.
            var isCompleted = IsQuantityCompleted() & IsDynamicFormCompleted() & IsFinalPricesCompleted();
            if (!isCompleted) await AlertDialogService.AlertError("Erreur", "Veuillez compléter l’ensemble des champs obligatoires.", true);
            return isCompleted;
        }

        bool IsFinalPricesCompleted()
        {
            var isCompleted = true;
            // Select is used for its side effects, and ToList forces it to run. Only prices with a
            // BasePrice are checked. When Prices is null, nothing is checked and the result stays
            // true.
            Item.Prices?.Where(x => x.Entity.BasePrice.HasValue).Select(x =>
            {
                x.IsFinalPriceMissing = false;
                if (string.IsNullOrEmpty(x.FinalPrice))
                {
                    x.IsFinalPriceMissing = true;
                    isCompleted = false;
                }
                return x;
            }).ToList();
            return isCompleted;
        }

        bool IsDynamicFormCompleted()
        {
            var isCompleted = true;
            // Only required items are examined. If no item is required, the form counts as
            // complete.
            if (FormItems?.Any(x => x.IsRequired) ?? false)
            {
                FormItems
                .Where(x => x.IsRequired)
                .Select(x =>
                {
                    x.IsMissing = false;
                    switch (x.CustomView)
                    {
                        case PickerView _:
                            // A picker counts as missing only when it has items and none of them
                            // is selected. A picker with no items passes.
                            if ((x.Items != null && x.Items.Any()) && x.Items.All(item => !item.IsSelected)) x.IsMissing = true;
                            break;
                        case DatePickerView _:
                            if (!x.Date.HasValue) x.IsMissing = true;
                            break;
                        case EntryFreeView _:
                        case EntryNumericView _:
                            // Any other view type is never flagged as missing.
                            if (string.IsNullOrEmpty(x.EntryValue)) x.IsMissing = true;
                            break;
                    }
                    return x;
                })
                .ToList();

                // The result comes from the flags just set rather than a local variable, so one
                // missing required item is enough to fail the whole form.
                if (FormItems.Any(x => x.IsMissing))
                {
                    isCompleted = false;
                }
            }
            return isCompleted;
        }

        bool IsQuantityCompleted()
        {
            var isCompleted = true;
            // All three flags are reset first, so errors from an earlier attempt disappear once
            // the fields are filled in.
            Item.IsQuantityMissing = Item.IsSurfaceMissing = Item.IsYieldMissing = false;
            // Depending on HaveSurfaceRendement, the offer needs either a direct quantity or both
            // a surface and a yield, never both kinds.
            if (!Item.Details.HaveSurfaceRendement && string.IsNullOrEmpty(Item.Quantity))
            {
                Item.IsQuantityMissing = true;
                isCompleted = false;
            }
            if (Item.Details.HaveSurfaceRendement && string.IsNullOrEmpty(Item.Surface))
            {
                Item.IsSurfaceMissing = true;
                isCompleted = false;
            }
            if (Item.Details.HaveSurfaceRendement && string.IsNullOrEmpty(Item.Yield))
            {
                Item.IsYieldMissing = true;
                isCompleted = false;
            }
            return isCompleted;
        }

        async Task<bool> IsFormatValide()
        {
            var isFormatValide = true;
            // Resetting again means the format check replaces any flags set by the completeness
            // check. The fields highlighted after this point are the badly formatted ones.
            Item.IsQuantityMissing = Item.IsSurfaceMissing = Item.IsYieldMissing = false;
            if (Item.Details.HaveSurfaceRendement)
            {
                // Commas are turned into dots before parsing, so "2.5" and "2,5" go through the
                // same parse, whatever the current culture.
                if (!double.TryParse(Item.Surface?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double surface))
                {
                    Item.IsSurfaceMissing = true;
                    isFormatValide = false;
                }
                if (!double.TryParse(Item.Yield?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double yield))
                {
                    Item.IsYieldMissing = true;
                    isFormatValide = false;
                }
            }else
            {
                if (!double.TryParse(Item.Quantity.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double quantity))
                {
                    Item.IsQuantityMissing = true;
                    isFormatValide = false;
                }
            }
            // Final prices go through the same comma-to-dot parse. Only prices with a BasePrice
            // are checked, and each failing price is flagged on its own wrapper.
            Item.Prices?.Where(x => x.Entity.BasePrice.HasValue).Select(x =>
            {
                x.IsFinalPriceMissing = false;
                if (!double.TryParse(x.FinalPrice.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double prix))
                {
                    x.IsFinalPriceMissing = true;
                    isFormatValide = false;
                }
                return x;
            }).ToList();
            // One dialog covers every format error found in quantity, surface, yield and prices.
            if (!isFormatValide) await AlertDialogService.AlertError("Erreur", "Le format des valeurs saisies est incorrect.", true);
            return isFormatValide;
        }

        async Task<bool> IsQuantityValide()
        {
            var quantity = 0d;
            if (Item.Details.HaveSurfaceRendement)
            {
                // The quantity is surface times yield. For example, "2,5" and "4" give 2.5 × 4 =
                // 10. If either value fails to parse, the quantity becomes 0 and is rejected just
                // below.
                quantity = double.TryParse(Item.Surface?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double surface) && 
                           double.TryParse(Item.Yield?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double yield) ? surface * yield : 0d;
            }
            else
            {
                if (!double.TryParse(Item.Quantity.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out quantity))
                {
                    await AlertDialogService.AlertError("Erreur", "Le format de la quantité est incorrect.", true);
                    return false;
                }
            }
            // Only an exact zero is caught here. A negative value falls through to the minimum
            // check: with a null minimum treated as 0, a quantity of -1 is rejected there.
            if (quantity == 0d)
            {
                await AlertDialogService.AlertError("Erreur", "La quantité ne peut pas être égale à 0.", true);
                return false;
            }
            if(quantity < Item.Details.QuantityMini.GetValueOrDefault())
            {
                await AlertDialogService.AlertError("Erreur", $"La quantité ne peut pas être inférieure à {Item.Details.QuantityMini.GetValueOrDefault()}.", true);
                return false;
            }
            // With no maximum configured, any positive quantity at or above the minimum passes.
            if (Item.Details.QuantityMaxi != null && quantity > Item.Details.QuantityMaxi.Value)
            {
                await AlertDialogService.AlertError("Erreur", $"La quantité ne peut pas excéder {Item.Details.QuantityMaxi.GetValueOrDefault()}.", true);
                return false;
            }
            return true;
        }

        async Task<bool> IsFinalPricesValide()
        {
            // Prices without a BasePrice are skipped. A FinalPrice that cannot be parsed is also
            // skipped here, because format errors were already reported by IsFormatValide.
            if(Item.Prices?.Any(x=>x.Entity.BasePrice.HasValue) ?? false)
            {
                foreach (var price in Item.Prices.Where(x => x.Entity.BasePrice.HasValue))
                {
                    double parsedValue;
                    if (double.TryParse(price.FinalPrice?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                    {
                        // The bounds are checked price by price. The first violation shows its
                        // dialog and stops the loop, so later prices are not checked in the same
                        // pass.
                        if (price.BasePriceMini != null && parsedValue < price.BasePriceMini.Value)
                        {
                            await AlertDialogService.AlertError("Erreur", $"Le montant saisi ne peut pas être inférieur à {price.BasePriceMini} €/T.", true);
                            return false;
                        }
                        if (price.BasePriceMaxi != null && parsedValue > price.BasePriceMaxi.Value)
                        {
                            await AlertDialogService.AlertError("Erreur", $"Le montant saisi ne peut pas excéder {price.BasePriceMaxi} €/T.", true);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
