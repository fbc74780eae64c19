/*
 * Turns SPPI testing fields into flat criteria rows, one row for each criteria check, keeping the
 * requested code details.
 */
using Efir.DataHub.Models.Models.Sppi;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
	public class SppiCriteria: IRequestedCode
	{
		/// <summary>
		/// Stands in for a criteria check when there is none, and marks the row as empty.
		/// </summary>
		private const int FAKE_ID = -1;
		public bool IsEmpty { get; set; }

		public long fintoolId { get; set; }
		public long id { get; set; }
		public string result { get; set; }

		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }

		public static IEnumerable<SppiCriteria> GetFromTestingFields(IEnumerable<TestingFieldsEx> testingFields)
		{
			// A null field, or one with null criteriaCheck, gives one placeholder check with id
			// -1. That row gets id 0 and IsEmpty true, and its fintoolId is 0 when the field
			// itself is null. Any real check with a negative id is treated the same way.
			return testingFields.SelectMany(field => (field?.criteriaCheck ?? new []{new TestingCriteriaCheck{id = FAKE_ID}}).Select(c =>
							new SppiCriteria()
							{
								fintoolId = field?.fintoolId ?? 0,
								id = c.id < 0 ? 0 : c.id, // у SPPI нет идентификаторов
								result = c.result,
								RequestedCode = field?.RequestedCode,
								RequestedType = field?.RequestedType,
								RequestedCodeError = field?.RequestedCodeError,
								IsEmpty = c.id < 0
							}));
		}

		/// <summary>
		/// Gives the instrument id as the secondary key.
		/// </summary>
		public long GetSecondaryId()
		{
			return fintoolId;
		}
	}
}
