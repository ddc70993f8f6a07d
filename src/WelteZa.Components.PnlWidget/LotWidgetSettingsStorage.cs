/*
 * Root of the lot widget settings, bound to a file through the file service manager and loaded as
 * soon as it is constructed. GetOrCreate returns the section whose instrument key equals the given
 * one; if none matches, it adds a new section and saves at once so the section persists.
 */
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.Connectors.Common;
using System;
using System.Linq;

namespace WelteZa.Components.PnlWidget
{
	public class LotWidgetSettingsStorage : CommonSettings
	{
		private static readonly string FileName = "elralin.WelteZa.LotWidgetSettings.json";
		private static readonly string SectionTypeName = nameof(LotWidgetSettingsStorage);

		#region Constructors

		static LotWidgetSettingsStorage()
		{
			CommonSettings.RegisterSectionType<LotWidgetSettingsStorage>(SectionTypeName);
		}

		public LotWidgetSettingsStorage()
		{
			SectionType = SectionTypeName;

			IFileService fileService = FileServiceManager.Default.GetFileService(FileName);
			SetFileService(fileService);


			Load();
		}

		#endregion

		public LotWidgetSettings GetOrCreate(IInstrumentKey instrumentKey)
		{
			ArgumentNullException.ThrowIfNull(instrumentKey);

			// When several sections match, only the first is returned.
			LotWidgetSettings? lts = GetSections<LotWidgetSettings>().FirstOrDefault(x => x.InstrumentKey.Equals(instrumentKey));

			if(lts == null)
			{
				lts = new LotWidgetSettings { InstrumentKey = instrumentKey };
				AddSection(lts);
				Save(true);
			}
			return lts;
		}
	}
}
