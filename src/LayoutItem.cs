/*
 * Plain holder for a heading, subheading and link value string.
 */
namespace ElteVex
{
    public class LayoutItem
    {
        public string Heading { get; set; }
        public string SubHeading { get; set; }
        public string linkval { get; set; }
    }
}
