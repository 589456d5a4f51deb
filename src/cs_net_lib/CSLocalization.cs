namespace cs_net_lib
{
    /// <summary>
    /// Gives a text in the user's language. The program ships its texts in one language only, so
    /// that is the text given.
    /// </summary>
    public class CSLocalization
    {
        public string GetText(string text)
        {
            return text;
        }
    }
}
