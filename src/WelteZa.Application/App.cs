/*
 * Starts the WPF Prism application and lets only one copy run: the constructor quits early,
 * focusing the other window, when a matching installer or another instance already holds its named
 * registration. Module types are registered and initialized by hand instead of through the module
 * catalog. Logging is set up before the other modules so the startup details get logged. A restart
 * command given to the exception handler shuts the app down and launches the executable again once
 * the exit has finished.
 */
using WelteZa.AppCloseNotifications;
using WelteZa.AppUpdater;
using WelteZa.Logging;
using WelteZa.TradingTab;
using WelteZa.ToastNotifications;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using WelteZa.Logger;
using WelteZa.Common.Services;
using WelteZa.Common.ExceptionHandler;
using WelteZa.UserTables;
using WelteZa.GeneralSettings;
using WelteZa.Core;
using WelteZa.UI.Kit;
using Application = System.Windows.Application;

namespace WelteZa.Application
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        private const string InstallerId = "WelteZa.Installer_{9222B18F-1145-454C-9A5E-77CE54DE33E3}";
        private const string ApplicationId = "WelteZa.Main_{FCD57056-A379-423E-9417-C3551418F1C7}";

        private static readonly WelteZa.Logger.ILog Logger = WelteZa.Logger.LogFactory.GetLogger<App>();

        public App()
        {
            // The installer name is only probed here. If it is held, a process whose name contains
            // "msi" and whose window title matches is brought forward and this start ends. If it
            // is free, the name is released at once.
            if (!SingleApplicationService.Register(InstallerId))
            {
                var anotherApp = Process.GetProcesses().FirstOrDefault(x => x.ProcessName.Contains("msi") && x.MainWindowTitle.Contains("ELRALIN Terminal"));

                if (anotherApp != null)
                {
                    SingleApplicationService.SwitchToExisting(anotherApp);
                    Shutdown();
                    return;
                }
            }
            else
            {
                SingleApplicationService.Release(InstallerId);
            }

            // A second instance fails to register, brings the running one forward and shuts down.
            // The return skips the setup below.
            if (!SingleApplicationService.Register(ApplicationId))
            {
                SingleApplicationService.SwitchToExisting();
                Shutdown();
                return;
            }

            ShutdownMode = ShutdownMode.OnMainWindowClose;

            ExceptionHandler.RegisterHandler(new DelegateCommand(RestartApp), CoreModule.ExceptionFolderPath);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            new CoreModule().RegisterTypes(containerRegistry);
            new UserTablesModule().RegisterTypes(containerRegistry);
            new GeneralSettingsModule().RegisterTypes(containerRegistry);
            new LoggingModule().RegisterTypes(containerRegistry);

            new ApplicationModule().RegisterTypes(containerRegistry);
            new AppCloseNotificationsModule().RegisterTypes(containerRegistry);
            new TradingTabModule().RegisterTypes(containerRegistry);
            new AppUpdaterModule().RegisterTypes(containerRegistry);
            new ToastNotificationsModule().RegisterTypes(containerRegistry);
        }

        /// <summary>
        /// The catalog stays empty because every module is registered and initialized directly in
        /// RegisterTypes and CreateShell.
        /// </summary>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override Window CreateShell()
        {
            // Runs before the log calls below so the version, OS and command line are written
            // after logging is set up.
            new LoggingModule().OnInitialized(Container);

            Logger.Info($"Starting elralin Terminal version {AssemblyVersionTracker.Version?.ToString()}");
            Logger.Debug($"OS: {Environment.OSVersion}");
            Logger.Debug($"Command: {Environment.CommandLine}");

            new CoreModule().OnInitialized(Container);
            new GeneralSettingsModule().OnInitialized(Container);
            new AppUpdaterModule().OnInitialized(Container);
            new UserTablesModule().OnInitialized(Container);

            new ApplicationModule().OnInitialized(Container);
            new TradingTabModule().OnInitialized(Container);
            new ToastNotificationsModule().OnInitialized(Container);

            return ApplicationModule.CreateShell(Container);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SingleApplicationService.Release(ApplicationId);

            base.OnExit(e);

            // Called last, after base.OnExit has raised Exit, so logging stays available to the
            // exit handlers.
            LogFactory.Shutdown();
        }

        private void RestartApp()
        {
            // The shutdown is queued on the UI dispatcher, so the restart can be requested from
            // any thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Exit += OnExit;
                Shutdown();
            }));
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            // Unsubscribing keeps this restart handler from firing again.
            Exit -= OnExit;

            // The name is released before the new process starts. Otherwise the new process's
            // constructor would find it still held, switch back to this instance and quit.
            SingleApplicationService.Release(ApplicationId);
            Process.Start(Process.GetCurrentProcess().MainModule!.FileName!);
        }
    }
}
