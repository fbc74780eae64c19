/*
 * Wraps the outcome of a call made through CallInfo: a returned value, or an Exception built from
 * the CallInfo's error message. Success and Fail depend only on whether Exception is set, and
 * GetValue logs and throws that exception before any cast.
 */
using RennoTra.Log;
using RennoTra.Operations;
using RennoTra.SystemEx;
using System;

namespace Common
{
    public class CallResult : IErrorMessage
    {
        public CallResult(CallInfo callInfo, object value, Type tableType)
        {
            this.Value = value;
            this.CallInfo = callInfo;
            this.TableType = tableType;
        }

        /// <summary>
        /// Without an error message Exception stays null, so this result reports Success with a
        /// null Value.
        /// </summary>
        public CallResult(CallInfo callInfo, Type tableType)
        {
            this.TableType = tableType;
            this.CallInfo = callInfo;
            if (callInfo.ErrorMsg.Is())
            {
                this.Exception = new Exception(callInfo.ErrorMsg);
            }
        }

        public CallInfo CallInfo { get; private set; }
        public object Value { get; }

        public IBaseFieldsProvider FieldsProvider { get => this.CallInfo?.FieldsProvider; }

        public T GetValue<T>()
        {
            if (Exception != null)
            {
                CallInfo.Logger.Error("При выполнении метода " + this.CallInfo.CallFunction + " произошла ошибка: " + Exception.FullMessage());
                throw Exception;
            }

            return (T)Value;
        }

        public Exception Exception { get; }
        public bool Success => Exception == null;
        public Type TableType { get; private set; }

        public bool Fail => Exception != null;
        public string ErrorMsg
        {
            get => Exception?.FullMessage();
            // ErrorMsg is derived from Exception and cannot be assigned.
            set => throw new NotSupportedException();
        }
    }
}
