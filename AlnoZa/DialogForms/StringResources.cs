namespace AlnoZa.DialogForms
{
    /// <summary>Texts of the dialog forms (English). The separators are the characters themselves.</summary>
    public static class StringResources
    {
        public static string Underline { get { return "_"; } }
        public static string Dot { get { return "."; } }
        public static string Comma { get { return ","; } }
        public static string Dash { get { return "-"; } }
        public static string Space { get { return " "; } }
        public static string None { get { return "None"; } }
        /// <summary>{0} is the number of days.</summary>
        public static string DaysLeft { get { return "Premium membership: {0} days left"; } }
        public static string SubscriptionExpired { get { return "Premium membership has expired"; } }
        /// <summary>{0} is the price; the '|' marks where the link text goes, the link is the text after it.</summary>
        public static string BuySubscriptionText { get { return "Premium membership removes the limits of the free version for just ${0} a year.|Buy now"; } }
        public static string OriginalName { get { return "Original name"; } }
        public static string LogLevelError { get { return "Errors"; } }
        public static string LogLevelWarning { get { return "Warnings"; } }
        public static string LogLevelInfo { get { return "Information"; } }
        public static string LogLevelDebug { get { return "Debug"; } }
        public static string LogLevelTrace { get { return "Trace"; } }
        public static string ActivationCaption { get { return "Activation"; } }
    }
}
