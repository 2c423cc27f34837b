/*
 * Connection states, covering syncing, cancelling, pending login and password errors, with NoError
 * as the default.
 */
namespace myPortalSmartAddin.DataEntities
{
   public enum ConnectionStatus
   {
       NoError, 
       Error,
       Syncing,
       PasswordChangeError, 
       LoginPasswordWeakError,
       WillTryLogin,
       SyncingCancelling
   }
}
