/*
 * Settings section for one instrument, holding its key and the child lot rows that Items returns.
 */
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager;
using System.Collections.Generic;

namespace WelteZa.Components.PnlWidget
{
	public class LotWidgetSettings : CommonSettings
	{
		private const string SectionTypeName = nameof(LotWidgetSettings);
		private static readonly FieldInstrumentKey FieldInstrumentKey = new FieldInstrumentKey();

		#region Constructors

		static LotWidgetSettings()
		{
			CommonSettings.RegisterSectionType<LotWidgetSettings>(SectionTypeName);
		}

		public LotWidgetSettings()
		{
			SectionType = SectionTypeName;
		}

		#endregion

		public IInstrumentKey InstrumentKey
		{
			get => GetValue(FieldInstrumentKey);
			set => SetValue(FieldInstrumentKey, value);
		}

		public IEnumerable<LotWidgetItemSettings> Items => GetSections<LotWidgetItemSettings>();

		/// <summary>
		/// Adds five rows whose base quantities are 1 to 5 times minLot, with only the first one
		/// active; a minLot of 0.01 gives 0.01 through 0.05. Existing rows are kept, not replaced.
		/// </summary>
		public void CreateDefaultItems(decimal minLot)
		{
			for(int i = 1; i <= 5; i++)
			{
				AddSection(new LotWidgetItemSettings
				{
					IsActive = i == 1,
					BaseActive = i * minLot
				});
			}
		}
	}
}
