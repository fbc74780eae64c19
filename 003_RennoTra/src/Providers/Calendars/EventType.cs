namespace RennoTra.Providers.Calendars
{
    /// <summary>
    /// Event type codes used by the calendars.
    /// </summary>
    public static class EventType
    {
        public static string Coupon = "CPN";

        public static string Maturity = "MTY";

        public static string Call = "CALL";

        public static string Conversion = "CONV";
    }
}
