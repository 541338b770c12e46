/*
 * Immutable user name and password pair that the login delegate returns to VlcMediaPlayer.
 */
namespace ZenteRix.Plugins.VideoDisplay.Model
{
    internal struct UserPasswordDetail
    {
        public UserPasswordDetail(string user, string password)
        {
            User = user;
            Password = password;
        }

        public string User { get; }
        public string Password { get; }
    }
}
