namespace RennoTra.Models.SheetFunctions
{
}
