/*
 * Lays out a horizontal row of ExCluster columns across the available width, starting at the right
 * edge. Each column gets a cluster index equal to the view offset plus its position in the row.
 * UpdateData stores the latest IClusterUpdater, so MeasureCore can push it to the columns again
 * after a column-count change, and OnChildAdded can push it to a new column. The scroll methods
 * only move the offset, within limits set by the cluster count of the last load. The column width
 * is kept between 10 and 500 and copied to every column.
 */
using System.Windows;
using WelteZa.Common;
using System.Linq;

namespace WelteZa.Processing.Clusters.WPF;

/// <summary>Панель кластера.</summary>
class ExClusterPanel : ExPanelBase<ExCluster>
{
    #region fields

    /// <summary>Минимальная эффективная ширина колонки стакана.</summary>
    private const int MinColumnWidth = 10;

    /// <summary>Максимальная эффективная ширина колонки кластера.</summary>
    private const int MaxColumnWidth = 500;

    /// <summary>Ширина колонки.</summary>
    private double columnWidth = 65.0;

    /// <summary>Смещение отображения.</summary>
    private int viewOffset;

    /// <summary>Действительный размер колонки.</summary>
    private Size actualSize;

    /// <summary>Количество кластеров на момент последней загрузки.</summary>
    private int lastClustersCount;

    /// <summary>Последний загруженный кластер.</summary>
    private IClusterUpdater lastData;

    #endregion

    #region properties

    /// <summary>Ширина колонки.</summary>
    internal double ColumnWidth
    {
        get
        {
            return this.columnWidth;
        }

        private set
        {
            // The value is clamped to 10..500 before SetValue, so decrementing from 10 stays at
            // 10; the callback copies the width to every column and requests a new layout.
            value = System.Math.Max(MinColumnWidth, value);
            value = System.Math.Min(MaxColumnWidth, value);

            this.columnWidth
                .SetValue(
                value,
                () =>
                {
                    this.Items.ForEach(x => x.ColumnWidth = this.columnWidth);

                    this.InvalidateMeasure();
                    this.InvalidateVisual();
                });
        }
    }

    /// <summary>Смещение отображения.</summary>
    internal int ViewOffset
    {
        get
        {
            return this.viewOffset;
        }
    }

    #endregion

    #region internal methods

    /// <summary>Обновить данные.</summary>
    internal void UpdateData(IClusterUpdater data)
    {
        // This counts the levels that fit the height from the last measure, plus one for a partly
        // visible row; before the first measure actualSize is empty, which gives 1.
        var levelsCount = (int)(this.actualSize.Height / ExClusterSuite.LevelHeight) + 1;
        data.SetLevelsCount(levelsCount);
        this.lastData = data;

        // While scrolled back, the offset grows by the number of new clusters so the same clusters
        // stay in view: offset 3 with 100 clusters becoming 102 gives offset 5. A smaller count
        // resets the view to offset 0.
        if (this.viewOffset != 0)
        {
            if (data.ClustersCount < this.lastClustersCount)
                this.viewOffset = 0;
            else
                this.viewOffset += data.ClustersCount - this.lastClustersCount;
        }

        this.lastClustersCount = data.ClustersCount;

        // Indices are renumbered before the columns load data, so each column loads with its new
        // index.
        this.UpdateIndex();
        this.Items.ForEach(x => x.UpdateData(data));
    }

    /// <summary>Прокрутить отображение вперед.</summary>
    internal void ScrollForward()
    {
        // With no columns there is nothing to scroll, so the offset is reset.
        if (this.Items.FirstOrDefault() == null)
        {
            this.viewOffset = 0;
            return;
        }

        // Zero is the lower bound, so the offset never goes negative.
        if (this.viewOffset == 0)
            return;

        this.viewOffset--;
    }

    /// <summary>Прокрутить назад.</summary>
    internal void ScrollBack()
    {
        if (this.Items.LastOrDefault() == null)
        {
            this.viewOffset = 0;
            return;
        }

        // Offset stops at the oldest cluster, one below the count from the last load, or at 0
        // before any cluster is loaded.
        if (this.viewOffset >= this.lastClustersCount - 1)
            return;

        this.viewOffset++;
    }

    /// <summary>Прокрутить до последнего кластера.</summary>
    internal void ScrollToLast()
    {
        this.viewOffset = 0;
    }

    /// <summary>Увеличить ширину колонки.</summary>
    internal void IncrementColumnWidth()
    {
        this.ColumnWidth++;

        this.InvalidateMeasure();
        this.InvalidateVisual();
    }

    /// <summary>Уменьшить ширину колонки.</summary>
    internal void DecrementColumnWidth()
    {
        this.ColumnWidth--;

        this.InvalidateMeasure();
        this.InvalidateVisual();
    }

    /// <summary>Обновить размер текста.</summary>
    internal void UpdateFontSize()
    {
        this.Items.ForEach(x => x.UpdateFontSize());
    }

    #endregion

    #region protected methods

    /// <summary>Измерить доступное пространство.</summary>
    /// <param name="availableSize">Доступное пространство.</param>
    /// <returns>Необходимое место.</returns>
    protected override Size MeasureCore(Size availableSize)
    {
        this.actualSize = availableSize;

        // At least one column must exist, because its desired size gives the column width used to
        // count columns.
        if (!this.Items.Any())
            this.SyncChildCount(1);

        var first = this.Items.First();

        first.Measure(availableSize);

        // This rounds up so a partial column fills the left edge: a width of 660 with 65-wide
        // columns gives ceil(10.15) = 11.
        var count = (int)System.Math.Ceiling(availableSize.Width / first.DesiredSize.Width);
        // When SyncChildCount returns true, the last data is reapplied so indices and the levels
        // count match the new size.
        if (this.SyncChildCount(count))
        {
            if (this.lastData != null)
                this.UpdateData(this.lastData);
        }

        foreach (var child in this.Items)
            child.Measure(availableSize);

        return availableSize;
    }

    /// <summary>Разместить дочерние элемнеты.</summary>
    /// <param name="finalRect">Доступное пространство.</param>
    protected override void ArrangeCore(Rect finalRect)
    {
        base.ArrangeCore(finalRect);

        // The first item is placed at the right edge and each following one to its left, so
        // indices grow from right to left.
        var currentLocation = new Point(finalRect.Width, 0.0);

        foreach (var child in this.Items)
        {
            currentLocation.X -= child.DesiredSize.Width;

            var rect = new Rect(currentLocation, child.DesiredSize);
            child.Arrange(rect);
        }
    }

    /// <summary>Обработать добавление дочернего элемента.</summary>
    /// <param name="child">Дочерний элемент.</param>
    protected override void OnChildAdded(ExCluster child)
    {
        child.ColumnWidth = this.columnWidth;
        // A column added while data is loaded gets the current width and an index after the
        // existing ones, then loads at once.
        child.ClusterIndex = this.viewOffset + this.VisualChildrenCount;

        if (this.lastData != null)
            child.UpdateData(this.lastData);
    }

    #endregion

    #region private methods

    /// <summary>Обновить индексы кластеров.</summary>
    private void UpdateIndex()
    {
        var index = 0;

        foreach (var child in this.Items)
        {
            child.ClusterIndex = this.viewOffset + index;
            index++;
        }
    }

    #endregion
}
