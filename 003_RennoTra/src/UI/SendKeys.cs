namespace RennoTra.UI
{
    /// <summary>
    /// Отправка нажатий клавиш активному окну (Excel) с обработкой очереди сообщений между ними.
    /// </summary>
    public static class SendKeys
    {
        public static void DoEvents() => System.Windows.Forms.Application.DoEvents();

        public static void SendWait(string keys) => System.Windows.Forms.SendKeys.SendWait(keys);
    }
}
