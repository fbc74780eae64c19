/*
 * Extends SubscriptionPrivilege with a role name and a mask, each labelled with a Description
 * attribute, and marks the class as IFields.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Account;
using System.ComponentModel;

namespace RennoTra.Models
{
	/// <summary>
	/// Инофрмация о привилегиях подписки аккаунта
	/// </summary>
	public class SubscriptionPrivilegeEx : SubscriptionPrivilege, IFields
	{
		[Description("Наименование роли")]
		public string RoleName { get; set; }
		[Description("Маска")]
		public string Mask { get; set; }
	}
}
