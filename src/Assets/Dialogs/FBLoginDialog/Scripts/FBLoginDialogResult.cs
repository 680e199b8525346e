/*
 * Outcome of the FB login dialog: skipped, login succeeded or login failed.
 */
namespace Assets.Dialogs.FBLoginDialog.Scripts
{
    public enum FBLoginDialogResult
    {
        Skipped,
        LoginSuccess,
        LoginFail
    }
}
