namespace Common.TableExtensions
{
	/// <summary>
	/// Положение примечаний с комментариями относительно ячеек заголовка
	/// (значение <see cref="ITableDefinition.CommentsLocation"/>: на сколько ячеек ближе к данным)
	/// </summary>
	public static class CommentsLocation
	{
		/// <summary>
		/// На ячейках заголовка
		/// </summary>
		public const int Near = 0;

		/// <summary>
		/// На ячейках под строкой полей
		/// </summary>
		public const int BelowFields = 1;

		/// <summary>
		/// На ячейках над строкой полей
		/// </summary>
		public const int Up = -1;
	}
}
