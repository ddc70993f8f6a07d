using System.Collections.Generic;
using WelteZa.Common;
using WelteZa.Processing.Clusters.Settings.WPF;

namespace WelteZa.Processing.Clusters.WPF;

/// <summary>Предоставляет функционал для обновления данных кластера.</summary>
public interface IClusterUpdater
{
    #region properties

    /// <summary>Модель готова.</summary>
    bool IsReady { get; }

    /// <summary>Кластер.</summary>
    ICluster Cluster { get; }

    /// <summary>Настройки.</summary>
    ClusterSettings Settings { get; }

    /// <summary>Общие параметры изменены.</summary>
    bool CommonSettingsChanged { get; }

    /// <summary>Параметры отображения данных изменены.</summary>
    bool FillOptionsSettingsChanged { get; }

    /// <summary>Параметры меток изменены.</summary>
    bool LabelsSettingsChanged { get; }

    /// <summary>Параметры объемов изменены.</summary>
    bool VolumesSettingsChanged { get; }

    /// <summary>Диапазон трека.</summary>
    ITrackRange TrackRange { get; }

    /// <summary>Количество кластеров.</summary>
    int ClustersCount { get; }

    #endregion

    #region methods

    /// <summary>Вход в критическую секцию.</summary>
    void EnterLock();

    /// <summary>Выход из критической секции.</summary>
    void ExitLock();

    /// <summary>Возобновить настройки.</summary>
    void ResumeSettings();

    /// <summary>Загрузить кластер по индексу.</summary>
    /// <param name="clusterIndex">Индекс кластера.</param>
    void LoadCluster(int clusterIndex);

    /// <summary>Получить уровни кластера.</summary>
    /// <returns>Уровни кластера.</returns>
    IEnumerable<IClusterLevel> GetLevels();

    /// <summary>Установить количество уровней для отображения.</summary>
    /// <param name="levelsCount">Количество уровней для отображения.</param>
    void SetLevelsCount(int levelsCount);

    #endregion
}
