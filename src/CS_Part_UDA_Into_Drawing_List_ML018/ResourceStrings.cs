namespace CS_Part_UDA_Into_Drawing_List_ML018
{
    /// <summary>
    /// The program's texts by number. The texts themselves are not part of this source: a text is
    /// given as its number.
    /// </summary>
    public static class ResourceStrings
    {
        public static string LookupString(int number)
        {
            return number.ToString();
        }
    }
}
