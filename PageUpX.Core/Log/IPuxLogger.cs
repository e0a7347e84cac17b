// Part of PageUpX.Core, the maker's framework that is missing from the repository: the logger
// contract, with the parameters of the app's LogService that implements it.
using System;
using System.Runtime.CompilerServices;

namespace PageUpX.Core.Log
{
    /// <summary>
    /// Logger used by the app and the data accessors; the caller's name, file and line are filled
    /// in by the compiler.
    /// </summary>
    public interface IPuxLogger
    {
        void Debug(string info = null, Exception ex = null, [CallerMemberName] string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters);

        void Info(string info = null, [CallerMemberName] string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters);

        void Warning(string info = null, [CallerMemberName] string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters);

        void Error(string info = "", Exception ex = null, [CallerMemberName] string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters);

        void Fatal(string info = null, Exception ex = null, [CallerMemberName] string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters);
    }
}
