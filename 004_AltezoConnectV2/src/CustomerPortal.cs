namespace Altezo_Connect_V2
{
    /// <summary>
    /// What the customer portal of one connection shows: its logo, title, text and contact details.
    /// </summary>
    public class CustomerPortal
    {
        public string ConnectionName { get; set; }
        public string ImageSrc { get; set; }
        public string PhoneNumber { get; set; }
        public string Website { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Address { get; set; }
    }
}
