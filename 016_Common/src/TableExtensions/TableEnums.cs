namespace Common.TableExtensions
{
	/// <summary>
	/// Vertical writes along rows, Horizontal along columns.
	/// </summary>
	public enum Orientation
	{
		Vertical,
		Horizontal
	}
	public enum ShowHeader
	{
		None,
		Codes,
		Captions
	}
	public enum TypeUsage
	{
		Actual,
		Generic
	}
	/// <summary>
	/// Selects which range property receives written values.
	/// </summary>
	public enum ValuePropertyUsage
	{
		Value,
		Value2
	}

}
