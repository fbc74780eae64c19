/*
 * Modal connection settings editor with a caller-supplied connection test callback.
 */
using RennoTra.Models.Connection;
using System;

namespace RennoTra.Forms
{
    public interface IEditUserForm : IModalForm<ConnectionSettings>
    {
        Func<ConnectionSettings, bool> TestConnection { get; set; }
    }
}
