namespace WelteZa.Processing.Clusters.WPF;

/// <summary>Предоставляет варианты для формата изменения шкалы.</summary>
public enum ScaleFormat : byte
{
    /// <summary>Без изменения.</summary>
    None,

    /// <summary>Мин - макс покупок.</summary>
    Buy,

    /// <summary>Мин - макс продаж.</summary>
    Sell,

    /// <summary>Мин - макс объемов.</summary>
    Neutral
}
