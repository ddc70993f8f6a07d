/*
 * Stacks one ExClusterValue row per cluster level, top down, inside a column of the set width.
 * UpdateData rebuilds the rows from the updater's levels and fills each row from the current
 * cluster. The settings and the histogram flag are kept in fields, so rows added later receive the
 * same values. Changing the column width only triggers a new measure.
 */
using System.Linq;
using System.Windows;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF;

/// <summary>Панель текстовых значений кластера.</summary>
sealed class ExClusterValuesPanel : ExPanelBase<ExClusterValue>
{
    #region fields

    /// <summary>Внутренний отступ дочернего объекта.</summary>
    internal readonly static Thickness Margin = new Thickness(3, 0, 3, 0);

    /// <summary>Ширина колонки стакана.</summary>
    private double columnWidth;

    /// <summary>Настройки отображения значения кластера.</summary>
    private ClusterFillOptionValueSettings settings;

    /// <summary>Показывать гистограмму.</summary>
    private bool histogramEnabled;

    #endregion

    #region properties

    /// <summary>Ширина колонки стакана.</summary>
    internal double ColumnWidth
    {
        get
        {
            return this.columnWidth;
        }

        set
        {
            // Only a new measure is requested, because MeasureCore passes the width down to each
            // row.
            this.columnWidth.SetValue(value, this.InvalidateMeasure);
        }
    }

    /// <summary>Показывать гистограмму.</summary>
    internal bool HistogramEnabled
    {
        get
        {
            return this.histogramEnabled;
        }

        set
        {
            // Existing rows are updated here; rows added later copy the flag in OnChildAdded.
            this.histogramEnabled
                .SetValue(
                value,
                () =>
                {
                    this.Items.ForEach(x => x.HistogramEnabled = this.histogramEnabled);
                });
        }
    }

    #endregion

    #region internal methods

    /// <summary>Обновить значения.</summary>
    /// <param name="data">Данные для обновления.</param>
    internal void UpdateData(IClusterUpdater data)
    {
        // The levels are materialised once, so their count can size the rows and the same sequence
        // is then walked; after SyncChildCount, rows and levels match one to one, so index stays
        // in range.
        var levels = data.GetLevels().ToList();
        this.SyncChildCount(levels.Count);

        var index = 0;
        foreach (var level in levels)
        {
            var levelValue = this[index++];
            levelValue.Level = level;
            // Each row gets its level first, and only then are its values read from the cluster
            // for that level.
            LevelValueAccessor.UpdateTarget(levelValue, data.Cluster);
        }
    }

    /// <summary>Обновить настройки.</summary>
    /// <param name="settings">Новые настройки.</param>
    internal void UpdateSettings(ClusterFillOptionValueSettings settings)
    {
        // The settings are kept so OnChildAdded can give rows created by a later UpdateData the
        // same settings.
        this.settings = settings;

        this.Items.ForEach(x => x.Settings = settings);
    }

    #endregion

    #region protected methods

    /// <summary>Обработать добавление дочернего элемента.</summary>
    /// <param name="child">Дочерний элемент.</param>
    protected override void OnChildAdded(ExClusterValue child)
    {
        child.HistogramEnabled = this.HistogramEnabled;
        child.Settings = this.settings;
    }

    /// <summary>Измерить доступное пространство.</summary>
    /// <param name="availableSize">Доступное пространство.</param>
    /// <returns>Необходимое место.</returns>
    protected override Size MeasureCore(Size availableSize)
    {
        // The panel claims the column width and the full available height, while each row is
        // measured one level high; 30 levels, for example, need 30 × LevelHeight.
        var result = new Size(this.columnWidth, availableSize.Height);

        var childSize = new Size(this.columnWidth, ExClusterSuite.LevelHeight);

        foreach (var child in this.Items)
            child.Measure(childSize);

        return result;
    }

    /// <summary>Разместить дочерние элемнеты.</summary>
    /// <param name="finalRect">Доступное пространство.</param>
    protected override void ArrangeCore(Rect finalRect)
    {
        base.ArrangeCore(finalRect);

        var currentTop = 0.0;

        foreach (var child in this.Items)
        {
            // Each row spans the arranged width and sits directly below the previous one, at the
            // sum of the heights above it.
            var rect = new Rect(0, currentTop, finalRect.Width, child.DesiredSize.Height);

            child.Arrange(rect);
            currentTop += child.DesiredSize.Height;
        }
    }

    #endregion
}
