/*
 * Row that shows a running command or COM task, with elapsed time, type name and name as visible
 * columns. A 100 ms timer refreshes Elapsed through PropertyChanged while Task runs and applies a
 * pending Terminate by cancelling. Once Task completes, the timer is disposed and the record
 * leaves its parent NotifiedCollection. Task must be set before the first handled tick,
 * Cancellation before Terminate takes effect, and Parent before completion.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace RennoTra.Models.UI
{

    public class TaskRecord : IWithParent<TaskRecord>, INotifyPropertyChanged
    {
        /// <summary>
        /// Происходит при изменении свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly DateTime _startTime = DateTime.Now;
        /// <summary>
        /// The timer is enabled in the initializer, so it starts before the constructor attaches
        /// OnTimer and ticks in that gap have no handler. Elapsed events arrive on thread-pool
        /// threads.
        /// </summary>
        private readonly System.Timers.Timer _timer = new(100) { Enabled = true };
        private bool _terminate;


        public Guid CommandId { get; set; }

        public TaskRecord()
        {
            _timer.Elapsed += OnTimer;
        }


        [DisplayName("Прошло времени")]
        public string Elapsed
        {
            get
            {
                // Counts whole seconds since creation: 3725 gives '1 ч 2 м 5 c', 65 gives '1 м 5
                // c' and 7 gives '7 c'.
                var dt = (int)(DateTime.Now - _startTime).TotalSeconds;
                var hh = dt / 3600;
                var mm = dt / 60 % 60;
                var ss = dt % 60;
                if (hh > 0)
                    return $"{hh} ч {mm} м {ss} c";
                if (mm > 0)
                    return $"{mm} м {ss} c";
                return $"{ss} c";
            }
        }


        [DisplayName("Тип")]
        public string TaskTypeName
        {
            get
            {
                // Any TaskType other than Command is shown as a COM method.
                switch (TaskType)
                {
                    case TaskType.Command:
                        return "Команда меню";
                    default:
                        return "COM-метод";
                }
            }
        }


        [DisplayName("Название")]
        public string Name { get; set; }



        /// <summary>
        /// This property is never assigned, so the column always reads null.
        /// </summary>
        [DisplayName(" ")]
        public string NoBlinking { get; }



        /// <summary>
        /// Тип задачи.
        /// </summary>
        [Browsable(false)]
        public TaskType TaskType { get; set; }

        [Browsable(false)]
        public Task Task { get; set; }

        [Browsable(false)]
        public CancellationTokenSource Cancellation { get; set; }

        [Browsable(false)]
        public NotifiedCollection<TaskRecord> Parent { get; set; }

        public void Terminate()
        {
            // Only sets a flag. Cancel is called on the next timer tick, and only while the task
            // has not completed.
            _terminate = true;
        }

        private void OnTimer(object sender, EventArgs e)
        {
            // Only a completed task (finished, faulted or cancelled) ends tracking.
            if (!Task.IsCompleted)
            {
                if (_terminate)
                {
                    // Cancel is called on every tick until the task completes; calls after the
                    // first have no further effect on the token source.
                    Cancellation.Cancel();
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Elapsed)));
            }
            else
            {
                // Teardown stops and detaches the timer first and then removes this record. The
                // removal raises the collection's Remove event on the timer thread.
                _timer.Stop();
                _timer.Elapsed -= OnTimer;
                _timer.Dispose();
                Parent.Remove(this);
                Parent = null;
            }
        }
    }

}
