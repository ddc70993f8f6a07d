namespace WelteZa.Processing.Clusters
{
    /// <summary>
    /// What closes one cluster of trades and opens the next; the basis value gives its size.
    /// </summary>
    public enum ClusterBasis
    {
        /// <summary>A cluster per clock interval of the value in seconds.</summary>
        Time,

        /// <summary>A cluster closes once its traded volume reaches the value.</summary>
        Volume,

        /// <summary>A cluster closes once it holds the value's number of trades.</summary>
        Ticks
    }
}
