/*
 * Tracks whether a bulk calculation is running and compares a document version with the add-in
 * version. StartBulkCalculation sets a shared flag and suspends cleanup of the default memory
 * cache. FinishBulkCalculation reverses both, so the two calls are expected in pairs. While the
 * flag is set, function-wizard detection reports false.
 */
using System.Runtime.CompilerServices;
using RennoTra.SystemEx;
using RennoTra.LocalStorage;
using RennoTra.Log;
using ExcelDna.Integration;
using System;

namespace RennoTra.ElrolorApiSupport
{
    /// <summary>
    /// Работа с расчётом
    /// </summary>
    internal static class Environment
    {
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();

        private static bool _isBulkCalculating;

        public static bool IsBulkCalculating => _isBulkCalculating;

        /// <summary>
        /// Сравнить версии с версией надстройки
        /// </summary>
        /// <param name="documentVersion"></param>
        /// <returns></returns>
        public static int CompareWithAddinVersion(string documentVersion)
        {
            // If either version string fails to parse, the result is 0, the same as for equal
            // versions.
            if (!System.Version.TryParse(documentVersion, out var typeVersion))
                return 0;
            if (!System.Version.TryParse(EfirAddin.Instance.Version.GetVersionString(), out var currentVersion))
                return 0;
            // Only major and minor are compared, so a 2.3.9 document against a 2.3.1 add-in gives
            // 0, while 2.4 against 2.3 gives a positive value.
            typeVersion = new System.Version(typeVersion.Major, typeVersion.Minor);
            currentVersion = new System.Version(currentVersion.Major, currentVersion.Minor);
            return typeVersion.CompareTo(currentVersion);
        }

        /// <summary>
        /// Вы в функции мастере
        /// </summary>
        public static bool IsInFunctionWizard => !_isBulkCalculating && ExcelDnaUtil.IsInFunctionWizard();

        /// <summary>
        /// Начать пакетный расчет
        /// </summary>
        public static void StartBulkCalculation()
        {
            Logger.Info("Bulk calculation started");
            _isBulkCalculating = true;
            MemoryCache.Default.SuspendCleanup();
        }

        /// <summary>
        /// Закончить пакетный расчет
        /// </summary>
        public static void FinishBulkCalculation()
        {
            // This guard makes a second finish, or a finish without a start, a no-op, so cache
            // cleanup is never resumed without a matching suspend.
            if (!_isBulkCalculating)
                return;
            MemoryCache.Default.ResumeCleanup();
            _isBulkCalculating = false;
            Logger.Info("Bulk calculation finished");
        }
    }
}
