namespace RennoTra.Caches
{
    /// <summary>
    /// Marks placeholder entries created for codes that were not found.
    /// </summary>
    public interface ICacheNullItem
    {
        /// <summary>
        /// Вставить код, для которого объект был создан автоматически
        /// </summary>
        /// <param name="code"></param>
        void SetCode(string code);
    }
}
