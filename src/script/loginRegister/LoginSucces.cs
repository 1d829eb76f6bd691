namespace script.loginRegister
{
    /// <summary>
    /// What a good login hands on: the token and user id the server gave, and the order the plan
    /// was last saved as.
    /// </summary>
    public static class LoginSucces
    {
        public static string tokens;
        public static string uid;
        public static string OrderID;
        public static bool Saved;
    }
}
