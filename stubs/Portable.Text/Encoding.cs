// Stand-in for the Portable.Text.Encoding package (not served here): only Encoding.GetEncoding(int),
// handing on to the code-page encodings of System.Text.Encoding.CodePages.
namespace Portable.Text
{
    public static class Encoding
    {
        public static System.Text.Encoding GetEncoding(int codePage)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            return System.Text.Encoding.GetEncoding(codePage);
        }
    }
}
