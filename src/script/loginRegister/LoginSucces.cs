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
        /// <summary>The plan is saved when it has an order on the server: set by a save or a restore, cleared by a new scene.</summary>
        public static bool Saved { get { return !string.IsNullOrEmpty(OrderID); } }
    }
}
