/*
 * Contract for a type that returns a list of Connection.weldStructureData entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

using Tekla.Structures.Model;

namespace cs_net_lib
{
 public interface IConnectionWeld
    {
        List<Connection.weldStructureData> GetWeldStructureList();
    }
}
