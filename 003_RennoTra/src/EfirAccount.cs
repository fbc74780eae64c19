using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using Common;

namespace RennoTra
{
	/// <summary>
	/// Благодаря этому классу пользователь получает API для проверки наличия прав в системе Эфир. В вызывающей программе (Excel, ScriptBox или LLAPI) должен быть предварительно выполнен вход в систему с указанием учетной записи, для которой нужно получить права.
	/// </summary>
	[Description("Информация о правах учетной записи")]
	[Guid("8D48061C-7DB5-4AAB-9466-7A2332B12FAF")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class EfirAccount : BaseComApi, IEfirAccount
	{
		/// <summary>
		/// Resolved once per instance, at construction.
		/// </summary>
		private readonly ISubscriptionProvider _provider = Container.Resolve<ISubscriptionProvider>();

		/// <summary>
		/// Проверяет наличие у пользователя указанной роли в системе Эфир
		/// </summary>
		/// <param name="name">Наименование роли, например, "Подписка на Эфир"</param>
		/// <returns>True - роль имеется</returns>
		[Description("Проверяет наличие у пользователя указанной роли в системе Эфир")]
		public bool HasRole([Description("Наименование роли, например, \"Подписка на Эфир\"")] string name)
		{
			// Telemetry is recorded before the check, so a failing call is still counted.
			Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), this.TemplatesTelemetry);

			// Task.Run keeps the awaited call off the COM caller's thread, so blocking on Result
			// cannot deadlock it; failures reach the caller as AggregateException.
			return System.Threading.Tasks.Task.Run(async () => await _provider.HasRoleAsync(name)).Result;
		}

		/// <summary>
		/// Проверяет наличие у пользователя указанной привилегии в системе Эфир
		/// </summary>
		/// <param name="name">Наименование привилегии, например, "Получать словарь рейтингов"</param>
		/// <returns>True - привилегия имеется</returns>
		[Description("Проверяет наличие у пользователя указанной привилегии в системе Эфир")]
		public bool HasPrivilege([Description("Наименование привилегии, например, \"Получать словарь рейтингов\"")] string name)
		{
			Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), this.TemplatesTelemetry);

			return System.Threading.Tasks.Task.Run(async () => await _provider.HasPrivilegeAsync(name)).Result;
		}

		/// <summary>
		/// Возвращает перечень методов датахаба, к которым пользователь имеет доступ
		/// </summary>
		/// <returns>Данные запроса</returns>
		[Description("Возвращает перечень методов датахаба, к которым пользователь имеет доступ")]
		public ITableResult GetSubscriptions()
		{
			var callInfo = MethodBase.GetCurrentMethod().PrepareComCall(this);

			// Unlike HasRole and HasPrivilege, failures are not thrown to the COM caller but
			// returned inside the result.
			try
			{
				var list = System.Threading.Tasks.Task.Run(async () => await _provider.GetSubscriptionListAsync()).Result;

				return new TableResult(list, callInfo, SubscriptionProvider.SubscriptionListFields);
			}
			catch (Exception ex)
			{
				// The error text goes onto callInfo, and the returned TableResult is built from
				// callInfo alone.
				callInfo.SetError(ex.FullMessage());

				return new TableResult(callInfo);
			}
		}
	}
}
