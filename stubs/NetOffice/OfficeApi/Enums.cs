// Stand-in for NetOffice.OfficeApi.Enums: the Office enumerations the add-in uses, with Office's values.
namespace NetOffice.OfficeApi.Enums
{
    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIconAndCaption = 3 }
    public enum MsoControlType { msoControlCustom = 0, msoControlButton = 1 }
    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean = 2, msoPropertyTypeDate = 3, msoPropertyTypeString = 4 }
}
