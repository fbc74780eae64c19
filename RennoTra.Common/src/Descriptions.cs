/*
 * Russian description texts shared by collection members' Description attributes.
 */
namespace RennoTra.Common
{
    internal class Descriptions
    {
        public const string ENUMERABLE_COUNT = "Количество элементов";
        public const string ENUMERABLE_ENUMERATOR = "Возвращает объект Enumerator";
    }
}
