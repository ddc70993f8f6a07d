/*
 * View model for one lot row, letting the user edit the same lot as a base quantity, a quote
 * amount or a deposit percentage. Edits go through LotCalculationService, which writes all three
 * values into the settings model. The row then clamps the base quantity between MinBaseActive and
 * MaxBaseActive and raises change notifications. It also listens to the model, so changes saved
 * elsewhere refresh the row.
 */
using WelteZa.Common;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;
using System;
using System.Linq;
using System.Text;

namespace WelteZa.Components.PnlWidget
{
	public class LotWidgetRowViewModel : ExNotifyBase
	{
		private readonly LotCalculationService lotWidgetCalService;
		private readonly LotWidgetItemSettings model;
		private readonly string hotKeyName;
		private readonly ISecurity security;

		private bool isActive = false;
		private decimal baseActive;
		/// <summary>
		/// baseActive mirrors the last base quantity the row has seen, so ModelChangedHandler
		/// reacts only when the stored value differs.
		/// </summary>
		private decimal minBaseActive;

		internal LotWidgetRowViewModel(LotCalculationService lotWidgetCalService, LotWidgetItemSettings model, ISecurity security, string hotKeyName)
		{
			this.lotWidgetCalService = lotWidgetCalService;
			this.hotKeyName = hotKeyName;
			this.model = model;
			this.security = security;

			// The maximum is fixed at construction from the security's quantity limit; the minimum
			// arrives later through UpdateMinLot.
			MaxBaseActive = security.Quantity.Maximum;

			model.AddChangedHandler(ModelChangedHandler);
		}

		#region Properties

		public bool IsActive
		{
			get => isActive;
			set
			{
				if(SetProperty(ref isActive, value))
				{
					model.IsActive = value;
					model.Save(true);
				}
			}
		}

		public decimal MinBaseActive
		{
			get => minBaseActive;
			private set => SetProperty(ref minBaseActive, value);
		}

		public decimal MaxBaseActive { get; private set; }

		public decimal BaseActive
		{
			get => model.BaseActive;
			set
			{
				if(value != model.BaseActive)
				{
					// The value is clamped to the minimum and maximum and then rounded up to the step,
					// so a stored lot is never below MinBaseActive.
					model.BaseActive = lotWidgetCalService.RoundBaseActive(Math.Min(Math.Max(value, minBaseActive), MaxBaseActive), security.Quantity.Increment);
					SetProperty(ref baseActive, model.BaseActive);

					UpdateRowByBaseActive();
				}
			}
		}

		public decimal QuoteActive
		{
			get => model.QuoteActive;
			set
			{
				if(value != model.QuoteActive)
				{
					model.QuoteActive = value.Normalize();
					lotWidgetCalService.ByQuoteActive(model);

					// A converted base outside the range is assigned through BaseActive, whose
					// setter clamps it, rounds it and recomputes the quote and percentage.
					// Otherwise all three notifications are raised here.
					if(model.BaseActive < minBaseActive)
					{
						BaseActive = minBaseActive;
					}
					else
					if(model.BaseActive > MaxBaseActive)
					{
						BaseActive = MaxBaseActive;
					}
					else
					{
						OnPropertyChanged(nameof(BaseActive));
						OnPropertyChanged(nameof(QuoteActive));
						OnPropertyChanged(nameof(DepositPercentage));
					}
				}
			}
		}

		public decimal DepositPercentage
		{
			get => model.DepositPercentage;
			set
			{
				if(value != model.DepositPercentage)
				{
					model.DepositPercentage = value.Normalize();
					// The percentage is turned into a rounded base quantity, and the quote and
					// stored percentage are rederived from it, so they may differ from the typed
					// value.
					lotWidgetCalService.ByDepositPercentage(model);

					if(model.BaseActive < minBaseActive)
					{
						BaseActive = minBaseActive;
					}
					else
					if(model.BaseActive > MaxBaseActive)
					{
						BaseActive = MaxBaseActive;
					}
					else
					{
						OnPropertyChanged(nameof(BaseActive));
						OnPropertyChanged(nameof(QuoteActive));
						OnPropertyChanged(nameof(DepositPercentage));
					}
				}
			}
		}

		public string HotKeyName => hotKeyName;
		#endregion

		#region Public Methods
		public void UpdateMinLot(decimal minLot)
		{
			MinBaseActive = minLot;

			// Raising the minimum pulls a smaller lot up to it before the quote and percentage are
			// recalculated.
			if(BaseActive < minLot)
			{
				BaseActive = minLot;
			}

			UpdateRowByBaseActive();
		}

		public void UpdateRowByBaseActive()
		{
			lotWidgetCalService.ByBaseActive(model);

			OnPropertyChanged(nameof(QuoteActive));
			OnPropertyChanged(nameof(DepositPercentage));
		}
		#endregion

		#region Private methods
		private void ModelChangedHandler(CommonSettings settings)
		{
			// Values are read from the settings that raised the change. The row's own isActive and
			// baseActive fields decide whether notifications are needed.
			LotWidgetItemSettings model = settings.Convert<LotWidgetItemSettings>();

			if(model.IsActive != isActive)
			{
				isActive = model.IsActive;
				OnPropertyChanged(nameof(IsActive));
			}

			if(model.BaseActive != baseActive)
			{
				baseActive = model.BaseActive;
				OnPropertyChanged(nameof(BaseActive));
				UpdateRowByBaseActive();
			}
		}

		#endregion
	}
}
