using System;
using System.Threading;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Models.UI;

namespace RennoTra.UI
{
    /// <summary>
    /// Список выполняющихся в фоне задач (команд меню и COM-методов) для окна задач.
    /// Запись сама удаляется из списка, когда задача перестает выполняться.
    /// </summary>
    public static class TasksConsole
    {
        public static NotifiedCollection<TaskRecord> TaskRecords { get; } = new NotifiedCollection<TaskRecord>();

        public static int TasksCount => TaskRecords.Count;

        /// <summary>
        /// Регистрирует задачу; без идентификатора команды создается новый.
        /// </summary>
        public static TaskRecord RegisterTask(Task task, TaskType taskType, string name, CancellationTokenSource cancellation, Guid? commandId)
        {
            var record = new TaskRecord
            {
                Task = task,
                TaskType = taskType,
                Name = name,
                Cancellation = cancellation,
                CommandId = commandId ?? Guid.NewGuid()
            };
            TaskRecords.Add(record);
            return record;
        }
    }
}
