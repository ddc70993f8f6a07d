/*
 * Persists the settings for one lot row: whether it is active, plus its base quantity, quote
 * amount and deposit percentage. Each property reads and writes a static field descriptor through
 * the CommonSettings base; each field is stored under the name given here, with a default of false
 * or 0. The static constructor registers the section type under the class name.
 */
using WelteZa.Common.Settings;
using System.Reflection;

namespace WelteZa.Components.PnlWidget
{
	[Obfuscation(ApplyToMembers = true)]
	public class LotWidgetItemSettings : CommonSettings
	{
		private const string SectionTypeName = nameof(LotWidgetItemSettings);

		private static readonly FieldSettingsBool FieldIsActive = FieldSettingsBuilder.CreateBool("isActive", false);
		private static readonly FieldSettingsDecimal FieldBaseActive = FieldSettingsBuilder.CreateDecimal("baseActive", 0);
		private static readonly FieldSettingsDecimal FieldQuoteActive = FieldSettingsBuilder.CreateDecimal("quoteActive", 0);
		private static readonly FieldSettingsDecimal FieldDepositPercentage = FieldSettingsBuilder.CreateDecimal("depositPercentage", 0);

		#region Constructors

		static LotWidgetItemSettings()
		{
			CommonSettings.RegisterSectionType<LotWidgetItemSettings>(SectionTypeName);
		}

		/// <summary>
		/// Each instance takes the registered name as its section type.
		/// </summary>
		public LotWidgetItemSettings()
		{
			SectionType = SectionTypeName;
		}

		#endregion

		#region Properties

		public bool IsActive
		{
			get => GetValue(FieldIsActive);
			set => SetValue(FieldIsActive, value);
		}

		public decimal BaseActive
		{
			get => GetValue(FieldBaseActive);
			set => SetValue(FieldBaseActive, value);
		}

		public decimal QuoteActive
		{
			get => GetValue(FieldQuoteActive);
			set => SetValue(FieldQuoteActive, value);
		}

		public decimal DepositPercentage
		{
			get => GetValue(FieldDepositPercentage);
			set => SetValue(FieldDepositPercentage, value);
		}

		#endregion
	}
}
