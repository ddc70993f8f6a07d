using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using WelteZa.Common.Services;
using WelteZa.Common.Settings;
using WelteZa.UI.Localization;

[assembly: XmlnsPrefix("http://welteza.com/connectors/manager", "manager")]
[assembly: XmlnsDefinition("http://welteza.com/connectors/manager", "WelteZa.Connectors.Manager.WPF")]
[assembly: ComVisible(false), NeutralResourcesLanguage("en-US")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: AssemblySelector(typeof(FileServiceManager))]
[assembly: AssemblySelector(typeof(SettingsManager))]
[assembly: AssemblySelector(typeof(TimeScheduleService))]
[assembly: AssemblySelector(typeof(LocalizationKey))]
