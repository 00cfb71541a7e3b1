/*
 * Provides a logger source whose parent tracks a workspace session. The constructor rejects a null
 * session, sets the logger name and subscribes to PropertyChanged. When one specific session
 * property changes, the session's ActiveWorkspace becomes the parent logger source.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Utils.Common;
using Utils.Common.Logging;
using BRARIVIA.Docking.ViewModels;

sealed class WorkspaceLoggerSource : LoggerSourceViewModelBase
{
   public WorkspaceLoggerSource([NotNull] WorkspaceSession session, [NotNull] string loggerName) : base()
   {
      if (session == null)
      {
         throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805266393));
      }

      base.LoggerName = loggerName;
      session.PropertyChanged += this.OnSessionPropertyChanged;
   }

   private void OnSessionPropertyChanged(object sender, PropertyChangedEventArgs e)
   {
      // The cast relies on this handler being attached only to a WorkspaceSession.
      WorkspaceSession session = (WorkspaceSession)sender;
      if (e.PropertyName == EmbeddedStringLoader.Lookup(1805385454))
      {
         this.SetParentLoggerSource(session.ActiveWorkspace);
      }
   }
}
