namespace RennoTra.Forms
{
    /// <summary>
    /// Окно фоновых задач, привязанное к окну Excel.
    /// </summary>
    public interface IAsyncTasksForm : IConsoleForm
    {
    }
}
