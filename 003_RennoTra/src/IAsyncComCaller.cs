/*
 * Lets a COM client run a method asynchronously. Arguments are set one at a time by name, then
 * Execute starts the run with an optional callback and returns a string. Cancel takes a string id
 * and returns a bool.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    /// <summary>
    /// Объект для асинхронного выполнения COM-методов
    /// </summary>
    [ComVisible(true), Guid("D66E2198-3944-4A9D-8ACC-DDE01F9143AD")]
    [Description("Объект для асинхронного выполнения COM-методов")]
    public interface IAsyncComCaller
    {
        [Description("Устанавливает значение аргумента COM-метода")]
        void SetParameter(string name, object value);

        [Description("Запускает асинхронное выполнение COM-метода")]
        string Execute([Optional] [DefaultParameterValue(null)] object callback);

        [Description("Помечает выполняемый COM-метод, как ожидающий отмены")]
        bool Cancel(string id);
    }
}
