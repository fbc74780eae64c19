/*
 * Lets COM callers check the current user's access. HasRole and HasPrivilege each test a single
 * name and return a bool, and GetSubscriptions returns the methods the user can reach as a table.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("64AEF1C1-4160-4CEC-9C90-043C6808DBAC")]
    public interface IEfirAccount
    {
        [Description("Проверяет наличие у пользователя указанной роли в системе Эфир")]
        bool HasRole(string name);

        [Description("Проверяет наличие у пользователя указанной привилегии в системе Эфир")]
        bool HasPrivilege(string name);

        [Description("Возвращает перечень методов датахаба, к которым пользователь имеет доступ")]
        ITableResult GetSubscriptions();
    }
}
