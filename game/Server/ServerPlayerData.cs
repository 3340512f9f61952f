/*
 * Account fields for one player, held as plain public data.
 */
namespace Server
{
    public class ServerPlayerData
    {
        public int Id;
        public string Login;
        public string Password;
        public bool IsNewUser;
        public string Token;
    }
}
