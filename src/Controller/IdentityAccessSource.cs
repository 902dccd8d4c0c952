using BrariTro.Tabs.ElleBexIDTab;

namespace BrariTro.Controller
{
    /// <summary>
    /// What a password is asked for, as the PasswordInput mode of that request.
    /// </summary>
    public enum IdentityAccessSource
    {
        kRestorationRequest = PasswordInput.ENTER_PASS_RESTORATION,
        kRemoteLogoutRequest = PasswordInput.ENTER_PASS_SHOW_SESSIONS
    }
}
