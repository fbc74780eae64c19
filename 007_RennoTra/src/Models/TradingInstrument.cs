namespace RennoTra.Models
{
}
