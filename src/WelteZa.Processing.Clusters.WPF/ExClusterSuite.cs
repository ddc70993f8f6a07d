/*
 * Hosts the cluster display control: it locates the ExClusterPanel template part and pulls data
 * into it on a 100 ms dispatcher timer. It also turns mouse wheel input into scrolling or column
 * width changes. The timer runs only while the DataContext is a ClusterSuiteViewModel. On each
 * tick it pushes the updater into the panel when the updater reports ready, then calls
 * ResumeSettings. Font family and size changes are copied into the static text drawers, whose font
 * height also sets LevelHeight, the row height used by every cluster element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WelteZa.UI.Kit;

namespace WelteZa.Processing.Clusters.WPF
{
    public class ExClusterSuite : Control
	{
        #region constants

        /// <summary>Update data interval</summary>
        private const int UpdateInterval = 100;

		#endregion //constants

		#region property: ScrollToEndCommand

		public static readonly DependencyProperty ScrollToEndCommandProperty = DependencyProperty.Register(nameof(ScrollToEndCommand), typeof(ICommand), typeof(ExClusterSuite));

		/// <summary>Команда, вызывающая принудительную прокрутку панели к крайне правой позиции.</summary>
		public ICommand ScrollToEndCommand
		{
			get => (ICommand) GetValue(ScrollToEndCommandProperty);
			set => SetValue(ScrollToEndCommandProperty, value);
		}
        
		#endregion //ScrollToEndCommand

		#region property: LevelHeight

		/// <summary>Высота отображения одного уровня цен.</summary>
		internal static double LevelHeight => ExClustersDrawers.FillOptionsDrawer.FontHeight + CellMargin.Top + CellMargin.Bottom;

		#endregion //LevelHeight
        
		#region ctor

		static ExClusterSuite()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ExClusterSuite), new FrameworkPropertyMetadata(typeof(ExClusterSuite)));
            // The data context handler starts or stops the update timer; the font handlers refresh
            // the shared drawers.
            DataContextProperty.OverrideMetadata(typeof(ExClusterSuite), new FrameworkPropertyMetadata(OnDataContextChanged));
            FontFamilyProperty.OverrideMetadata(typeof(ExClusterSuite), new FrameworkPropertyMetadata(UpdateDrawer));
            FontSizeProperty.OverrideMetadata(typeof(ExClusterSuite), new FrameworkPropertyMetadata(UpdateDrawer));
        }

        public ExClusterSuite()
        {
            // The command can run only once the template panel exists and the view is scrolled
            // away from the end, that is, when ViewOffset is not zero.
            ScrollToEndCommand = new DelegateCommand(ScrollToEndCommandHandler, () => this.panel != null && this.panel.ViewOffset != 0);

            PreviewMouseWheel += this.OnPreviewMouseWheel;

            this.timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(UpdateInterval) };
            this.timer.Tick += this.OnTimerTick;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-cast leaves panel null when the template has no matching part; the timer tick
            // and the command's CanExecute check for that.
            this.panel = Template.FindName("PART_ItemsPanel", this) as ExClusterPanel;
        }

        /// <summary>Обновить объект отрисовки</summary>
        private static void UpdateDrawer(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var suite = (ExClusterSuite)d;
            ExClustersDrawers.LabelsDrawer.FontFamily = suite.FontFamily;
            ExClustersDrawers.LabelsDrawer.FontSize = suite.FontSize;
            ExClustersDrawers.FillOptionsDrawer.FontFamily = suite.FontFamily;
            ExClustersDrawers.FillOptionsDrawer.FontSize = suite.FontSize;
            ExClustersDrawers.FooterDrawer.FontFamily = suite.FontFamily;
            ExClustersDrawers.FooterDrawer.FontSize = suite.FontSize;

            // The panel may not exist yet if the template has not been applied.
            suite.panel?.UpdateFontSize();
        }

        #endregion //ctor
        
        #region implementation

        private readonly DispatcherTimer timer;
        private ExClusterPanel panel;

        private void ScrollToEndCommandHandler()
        {
            if (this.datacontext == null) return;

            // After scrolling, data is pushed at once rather than on the next tick. CanExecute is
            // then re-evaluated because the offset has changed.
            this.panel.ScrollToLast();
            this.panel.UpdateData(this.datacontext.Updater);

            ((DelegateCommand) ScrollToEndCommand).RaiseCanExecuteChanged();
        }

        private static readonly Thickness CellMargin = new Thickness(0, 1, 0, 1);

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (ExClusterSuite)d;
            if (e.NewValue is ClusterSuiteViewModel datacontext)
            {
                ctrl.datacontext = datacontext;
                // Updates flow only while a view model is attached; any other value stops the
                // timer and drops the reference.
                ctrl.timer.IsEnabled = true;
            }
            else
            {
                ctrl.timer.IsEnabled = false;
                ctrl.datacontext = null;
            }

        }
        
        private ClusterSuiteViewModel datacontext;

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (this.panel != null && datacontext.Updater.IsReady)
            {
                var updater = this.datacontext.Updater;

                this.panel.UpdateData(updater);

                // Settings are resumed only after the panel has taken the new data.
                updater.ResumeSettings();
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.datacontext == null) return;

            // Shift plus the wheel changes the column width. A plain wheel scrolls forward on a
            // positive delta and back otherwise, then pushes data at once.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (e.Delta > 0)
                {
                    panel.IncrementColumnWidth();

                }
                else
                {
                    panel.DecrementColumnWidth();
                }
            }
            else
            {
                if (e.Delta > 0)
                {
                    this.panel.ScrollForward();
                }
                else
                {
                    this.panel.ScrollBack();
                }
                this.panel.UpdateData(this.datacontext.Updater);
            }
            ((DelegateCommand)ScrollToEndCommand).RaiseCanExecuteChanged();
        }

        #endregion implementation
    }
}
