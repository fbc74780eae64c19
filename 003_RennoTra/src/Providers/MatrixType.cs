namespace RennoTra.Providers
{
    /// <summary>
    /// Selects whether the matrix computed is a correlation or a covariance matrix.
    /// </summary>
    public enum MatrixType
    {
        Correlation,
        Covariance,
        /// <summary>
        /// The covariance matrix, taken from the service's EMA covariance.
        /// </summary>
        EMA = Covariance
    }
}
