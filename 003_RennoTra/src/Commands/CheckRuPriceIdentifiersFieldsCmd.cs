/*
 * Ties a fields command to RUPriceSecuritiesFieldsEx; the constructor only forwards the provider
 * to BaseFieldsCommand, and the class adds no members of its own.
 */
using System.IO.Compression;
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using BridaZo.Common.Extensions;

namespace RennoTra.Commands
{
	internal class CheckRuPriceIdentifiersFieldsCmd : BaseFieldsCommand<RUPriceSecuritiesFieldsEx>
	{
		public CheckRuPriceIdentifiersFieldsCmd( IUniversalFieldsProvider fieldsProvider ) : base( fieldsProvider )
		{

		}
	}
}
