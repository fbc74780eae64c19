/*
 * Defines four usage modes, and every other member is an alias equal to one of them, so a
 * comparison with a base value also matches its aliases. GetValuesArray reads them this way: None
 * drops the header row, Provided uses supplied captions, FromModel keeps field names, and the rest
 * use model captions.
 */
using RennoTra.SystemEx;
using RennoTra.Log;
using ExcelDna.Integration;
using NetOffice.ExcelApi.Enums;

namespace Common
{
	public enum DataUsage
	{
		None,
		Provided,
		FromModel,
		FromModelAttributes,

		// Синонимы, под которыми значения заданы в вызывающем коде
		WithoutFields = None,
		Hide = None,
		Skip = None,
		Ignore = None,
		OneRow = None,
		Data = None,
		Custom = Provided,
		Use = Provided,
		Always = Provided,
		Name = Provided,
		Common = Provided,
		Dictionary = Provided,
		Add = Provided,
		AddToHeaderNote = Provided,
		AllRows = Provided,
		WithFields = FromModel,
		Auto = FromModelAttributes,
		Real = FromModelAttributes,
		ForValue = FromModelAttributes,
		Both = FromModelAttributes,
		Mix = FromModelAttributes,
		WithAlternate = FromModelAttributes,
		OnlyUI = FromModelAttributes,
		InListCreator = FromModelAttributes,
		InOutputModifications = FromModelAttributes
	}
}
