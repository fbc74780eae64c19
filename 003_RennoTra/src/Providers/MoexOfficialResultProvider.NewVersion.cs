using System;
using System.Linq;
using System.Threading.Tasks;
using Common.RowExtensions;

namespace RennoTra.Providers
{
	public partial class MoexOfficialResultProvider
	{
		/// <summary>
		/// Table of official results, or a one-cell table with the error text.
		/// </summary>
		private class NewVersionResult
		{
			public bool IsError { get; private set; }

			public object[,] ErrorText { get; private set; }

			public object[,] Data { get; private set; }

			public static NewVersionResult FromData(object[,] data) => new NewVersionResult { Data = data };

			public static NewVersionResult FromError(string error) => new NewVersionResult { IsError = true, ErrorText = new object[,] { { error } } };
		}

		/// <summary>
		/// Loads the history of the codes and boards of a request made by TryCreateRequest and
		/// lays out the requested fields (all fields of the market's model when none are given),
		/// one row per trading day and session.
		/// </summary>
		private async Task<NewVersionResult> GetDataAsync_NewAsync(MoexOfficialResultRequest request)
		{
			var ids = request.SecId?.Split(',').ToTypedIds();
			var boards = request.BoardId?.Split(',');
			var rows = await GetMoexOfficialResultByIdsAsync(ids, boards, request.DateFrom, request.DateTo, request.Session);
			if (rows == null)
				return NewVersionResult.FromError("Не удалось получить официальные итоги Московской Биржи");

			var sessionRows = GetBySession(rows, request.Session).ToList();
			if (!sessionRows.Any())
				return NewVersionResult.FromError("Нет официальных итогов Московской Биржи за указанный период");

			return NewVersionResult.FromData(sessionRows.GetValuesArray(request.Fields));
		}
	}
}
