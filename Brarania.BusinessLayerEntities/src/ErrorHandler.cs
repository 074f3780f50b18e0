using System;
using System.Windows;
using System.Collections.Generic;
using Welvidor.GlobalEntities;
using log4net;
using System.Reflection;

namespace Brarania.BusinessLayerEntities
{
    public class ErrorHandler : IErrorHandler
    {
        private static object locker = new object();
        private static readonly ILog Log = LogManager.GetLogger
        (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Log the error and show messagebox error immediately
        /// </summary>
        /// <param name="error"></param>
        public void ShowErrorToUser(Exception error)
        {
            if (error.Message != string.Empty) MessageBox.Show(error.Message, "BelviLix plugin for Brarania");

            Log.Debug("Something went wrong and was passed to errorhandler.", error);
        }

        private List<Exception> Errors = new List<Exception>();

        /// <summary>
        /// add error to list of errors
        /// if ShowErrorOnAdding() returns true, all collected errors are logged and shown in messagebox
        /// </summary>
        /// <param name="error"></param>
        public void AddError(Exception error)
        {
            lock (locker)
                Errors.Add(error);
            if (ShowErrorOnAdding())
                lock (locker)
                {
                    // show all errors and log them
                    List<Exception> errorsWhichWillBeRemoved = new List<Exception>();
                    foreach (var err in Errors)
                    {
                        Log.Error("Something went wrong and was passed to errorhandler.", err);
                        if (err.Message != string.Empty && err is CustomException) MessageBox.Show(err.Message, "BelviLix plugin for Brarania");
                        errorsWhichWillBeRemoved.Add(err);
                    }

                    Errors.RemoveAll(e => errorsWhichWillBeRemoved.Contains(e));
                    errorsWhichWillBeRemoved.Clear();
                }
        }

        public bool ShowErrorOnAdding()
        {
            return true;
        }
    }
}
