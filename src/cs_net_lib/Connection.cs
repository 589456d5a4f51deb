namespace cs_net_lib
{
    public class Connection
    {
        /// <summary>
        /// One weld of a connection, as IConnectionWeld hands it on.
        /// </summary>
        public struct weldStructureData
        {
        }
    }
}
