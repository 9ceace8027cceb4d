/*
 * Gives every subclass a logger fetched at construction, plus a static HandleErrors that reports a
 * failure either from the open session's pending errors or from the exception itself.
 */
using System;

namespace OblaLor
{
    public abstract class Entity
    {
        protected Logger log;

        protected Entity()
        {
            log = Logger.GetInstance();
        }

        public static void HandleErrors(Exception ex)
        {
            // Session errors take precedence: when any are pending they are shown and cleared, and
            // ex is neither shown nor logged.
            if (N49Session.IsSessionOpen && N49Session.GetInstance().Session.Errors.Count > 0)
            {
                OblaLor.ErrorHandler.ErrorManager manager = new OblaLor.ErrorHandler.ErrorManager();
                manager.AddError(N49Session.GetInstance().Session.Errors);
                manager.ShowForm(true);
                N49Session.GetInstance().Session.Errors.Clear();
            }
            else
            {
                OblaLor.ErrorHandler.ErrorManager manager = new OblaLor.ErrorHandler.ErrorManager();
                manager.AddError(ex);
                manager.ShowForm(true);
                Logger.GetInstance().LogExceptionInfo(ex);
            }
        }
    }
}
