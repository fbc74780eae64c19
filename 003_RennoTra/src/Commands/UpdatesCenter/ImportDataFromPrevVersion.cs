/*
 * Lets the user pick a data file and hands its path to the workbook macro named by IMPORT_SUB_NAME
 * through Excel's Application.Run.
 */
using RennoTra.Models;
using System.IO;
using System;

namespace RennoTra.Commands.UpdatesCenter
{
	internal class ImportDataFromPrevVersion: ICommandWithForm, IEfirCommand, INonbindableCommand
	{
		public const string IMPORT_MODULE_NAME = "ImportDataFromOldVersion";
		public const string IMPORT_SUB_NAME = "ImportData";

		public bool ShowForm(NetOffice.ExcelApi.Worksheet worksheet, ListObjectBinding binding, bool editMode)
		{
			var filePath = Importer634.SelectFile();
			if(filePath.IsNone() || !File.Exists(filePath))
			{
				return false;
			}

			worksheet.Application.Run(IMPORT_SUB_NAME, filePath);
			// The method returns false whether or not the import ran.
			return false;
		}
	}
}
