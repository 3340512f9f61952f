/*
 * Serializable record of account and session values: token, login, password, profile hash, id and
 * new-user flag.
 */
using UnityEngine;


namespace Data {

    [System.Serializable]
    public class ServerData
    {
        public string Token;

        public string Login;

        public string Password;

        public string CurrentProfileHash;

        public int Id;

        public bool IsNewUser;
    }
}
