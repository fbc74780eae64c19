/*
 * Bundles the logger, Excel caller, client session, settings and cancellation source that function
 * classes pass to their base constructors.
 */
using System;
using Common;
using DataHubAdapter;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.EfirFunctions
{
	internal class FunctionRequirements
	{
		public FunctionRequirements(IAddInLogger logger, IExcelCaller excel, IClientAdapter session, IAppSettings settings, ICancellationSource cancellation)
		{
			// The cancellation source is the one argument left unchecked, so it may be null. A
			// null in any of the other four throws ArgumentException.
			if (logger == null || excel == null || session == null || settings == null)
			{
				throw new ArgumentException("Все аргументы должны быть указаны");
			}

			Logger = logger;
			Excel = excel;
			Session = session;
			Settings = settings;
			Cancellation = cancellation;
		}

		public IAddInLogger Logger { get; private set; }
		public IExcelCaller Excel { get; private set; }
		public IClientAdapter Session { get; private set; }
		public IAppSettings Settings { get; private set; }
		public ICancellationSource Cancellation { get; private set; }
	}
}
