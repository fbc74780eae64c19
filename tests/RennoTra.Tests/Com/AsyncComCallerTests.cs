/*
 * Runs COM methods through the caller that AddinSystem.CreateAsyncComCaller returns and checks how
 * the outcome is handed to a Callback object. The test sets parameters, starts Execute with a
 * callback and polls its Done flag. It then checks what Cancel answers for a finished task, an
 * unknown id and a running task. Execute returns the task id string that Cancel takes. A failing
 * method's error has to arrive in the callback as text.
 */
using System;
using RennoTra.Common;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>AsyncComCaller: a COM method run in the background, its result handed to the macro's callback object.</summary>
    [Collection(AddinFixture.Collection)]
    public class AsyncComCallerTests
    {
        private readonly AddinFixture _addin;

        public AsyncComCallerTests(AddinFixture addin) => _addin = addin;

        /// <summary>The macro's callback class (Public Sub OnComplete(result, errorText)).</summary>
        public class Callback
        {
            public object Result;
            public string Error;
            public bool Done;

            /// <summary>
            /// Called once with either the result or the error text; Done is what the test polls
            /// for.
            /// </summary>
            public void OnComplete(object result, string errorText) => (Result, Error, Done) = (result, errorText, true);
        }

        [Fact]
        public void RunsTheMethodAndCallsBack()
        {
            Seed(_addin);
            _addin.WriteRecords("Info/EnumValues", false,
                new { fieldName = "ComAsyncField", id = 1, val = "A", fullname_rus = "Первое" },
                new { fieldName = "OtherField", id = 2, val = "B", fullname_rus = "Другое" });
            var caller = _addin.CallCom("RennoTra.AddinSystem", "CreateAsyncComCaller", "BridaZoApi.GetEnumValues");
            // Execute with no parameters set throws InvalidOperationException, and an unknown
            // parameter name throws ArgumentException.
            Assert.Throws<InvalidOperationException>(() => _addin.Com(caller, "Execute"));
            Assert.Throws<ArgumentException>(() => _addin.Com(caller, "SetParameter", "nope", 1));

            _addin.Com(caller, "SetParameter", "name", "ComAsyncField");
            var callback = new Callback();
            var id = (string)_addin.Com(caller, "Execute", callback);
            Assert.True(_addin.WaitUntil(() => callback.Done));
            Assert.Null(callback.Error);
            // On success the error argument is null and the result reads as the enum table
            // filtered to ComAsyncField.
            Assert.Equal("id\tval\tfullname_rus\n1\tA\tПервое", Text(callback.Result));
            // The finished task leaves the console on its record's next timer tick.
            Assert.True(_addin.WaitUntil(() => !(bool)_addin.Com(caller, "Cancel", id)));
            Assert.False((bool)_addin.Com(caller, "Cancel", "not a task"));

            // A task cancelled while it runs does not call back.
            var cancelled = new Callback();
            // Execute and Cancel run back to back in one Excel-thread call, so the task is still
            // running and Cancel returns true.
            Assert.True(_addin.OnExcelThread(() => ((dynamic)caller).Cancel(((dynamic)caller).Execute(cancelled))));
            // WaitUntil's short limit of 1 has to expire with Done still false.
            Assert.False(_addin.WaitUntil(() => cancelled.Done, 1));

            // With a callback the method's error reaches it as text.
            var failing = _addin.CallCom("RennoTra.AddinSystem", "CreateAsyncComCaller", "VarComApi", "GetRevaluation");
            // A date of "not a date" makes the method fail inside the task, after SetParameter has
            // accepted it.
            foreach (var (name, value) in new (string, object)[] { ("portfolio", new object[,] { { Isin1, 1.0 } }), ("date", "not a date"), ("alpha", 0.99), ("tVar", 1), ("curRisk", false) })
                _addin.Com(failing, "SetParameter", name, value);
            callback = new Callback();
            _addin.Com(failing, "Execute", callback);
            Assert.True(_addin.WaitUntil(() => callback.Done));
            Assert.Contains("Аргумент \"date\" имеет неправильный формат или значение: \"not a date\", ожидалась дата", callback.Error);

            var typed = _addin.CallCom("RennoTra.AddinSystem", "CreateAsyncComCaller", "EfirApi.GetCurrencyCodeIsoCode");
            // This parameter is checked when it is set, so "abc" is rejected immediately.
            Assert.Throws<ArgumentException>(() => _addin.Com(typed, "SetParameter", "isoCode", "abc"));
        }
    }
}
