namespace Common.TableExtensions
{
	/// <summary>
	/// Vertical writes along rows, Horizontal along columns.
	/// </summary>
	public enum Orientation
	{
		Vertical,
		Horizontal,
		// Records one under another (a record is a row, its fields across the columns), as
		// RowsToTableOperation, LiqRatingParams and IsRow read these names.
		Horisontal = Vertical,
		Row = Vertical,
		Column = Horizontal
	}
	public enum ShowHeader
	{
		None,
		Codes,
		Captions,
		No = None,
		Hide = None,
		Hidden = None,
		Default = None,
		Code = Codes,
		Yes = Captions,
		Show = Captions,
		Visible = Captions,
		Always = Captions,
		Top = Captions,
		Both = Captions,
		OnlyOnce = Captions,
		WithTitles = Captions,
		Use = Captions,
		Name = Captions,
		Names = Captions,
		Caption = Captions,
		ShowCaption = Captions,
		UserCaptions = Captions
	}
	public enum TypeUsage
	{
		Actual,
		Generic,
		Declared = Generic
	}
	/// <summary>
	/// Selects which range property receives written values.
	/// </summary>
	public enum ValuePropertyUsage
	{
		Value,
		Value2,
		Yes = Value,
		ValueColumn = Value
	}

}
