using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.System;
using Newtonsoft.Json;

namespace DataHubAdapter
{
	internal static class HttpClientExtensions
	{
		/// <summary>
		/// Выполняет запрос ping, отсекая неверный токен
		/// </summary>
		/// <param name="client"></param>
		/// <returns></returns>
		public static async Task<PingResponse> GetPingAsync(this HttpClient client)
		{

			var pingResult = await client.GetAsync("system/ping").ConfigureAwait(false);
			// A non-success status throws here, so a rejected token never gets as far as being
			// parsed.
			pingResult.EnsureSuccessStatusCode();
			return JsonConvert.DeserializeObject<PingResponse>(await pingResult.Content.ReadAsStringAsync().ConfigureAwait(false));
		}

		/// <summary>
		/// Возвращает время сервера
		/// </summary>
		/// <param name="client"></param>
		/// <returns></returns>
		public static async Task<DateTime> GetUtcNowAsync(this HttpClient client)
		{
			// Any failure, including a bad token or no network, falls back to the local clock
			// instead of throwing.
			try
			{
				return (await client.GetPingAsync().ConfigureAwait(false)).UtcNow;
			}
			catch
			{
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Возвращает строковый код ответа от HTTP-сервера
		/// </summary>
		/// <param name="code">HTTP-код</param>
		/// <returns></returns>
		public static string GetHttpCodeText(this HttpStatusCode code) => $"({(int)code} {code})";
	}
}
