/*
 * Holds what a support request form collects: request type, title, user contact details, a
 * description, and flags for whether logs and a screenshot are attached.
 */
namespace RennoTra.Forms
{
    public class SupportRequestFormData
    {
        public RequestType RequestType { get; set; }

        public string Title { get; set; }
        
        public string UserLogin { get; set; }

        public string UserName { get; set; }

        public string UserPhone { get; set; }

        public string UserEmail { get; set; }

        public string Description { get; set; }

        public bool IsSendLogs { get; set; }

        public bool IsSendScreenshot { get; set; }

        public string ScreenshotBase64 { get; set; }
    }
}
