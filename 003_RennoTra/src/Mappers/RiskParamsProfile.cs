/*
 * Defines AutoMapper rules that map risk-group rows (param_name, param) to name/value pairs, and
 * copy those into the extended type with FintoolId set explicitly.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Models;

namespace RennoTra.Mappers
{
	internal class RiskParamsProfile: Profile
	{
		public RiskParamsProfile()
		{
			CreateMap<FintoolsRiskGroupParamsFields, RiskGroupParamValue>()
				.ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.param_name))
				.ForMember(dst => dst.Value, opt => opt.MapFrom(src => src.param));

			CreateMap<RiskGroupParamValue, RiskGroupParamValueEx>()
				.ForMember(dst => dst.FintoolId, opt => opt.MapFrom(src => src.FintoolId));
		}
	}
}
