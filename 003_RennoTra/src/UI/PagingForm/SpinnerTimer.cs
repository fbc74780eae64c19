/*
 * Cycles four spinner characters every 200 ms on a WinForms timer and passes each one to OnTick.
 */
using System.Windows.Forms;

namespace RennoTra.UI.PagingForm
{
	// Таймер анимации статуса  запроса
	class SpinnerTimer
	{
		public delegate void Tick(string phase);
		public event Tick OnTick;

		// Анимация счетчика
		static readonly string[] _spinner = { "|", "/", "-", "\\" };
		int _step;
		readonly Timer _animateTimer = new Timer { Interval = 200 };
		public SpinnerTimer()
		{
			_animateTimer.Tick += (s, e) =>
			{
				_step++;
				// Wraps after index 3, so the first tick after Start shows "/".
				if (_step > 3) _step = 0;
				OnTick?.Invoke(_spinner[_step]);
			};
		}
		public void Start()
		{
			_step = 0;
			_animateTimer.Start();
		}
		public void Stop()
		{
			_animateTimer.Stop();
		}
	}
}
