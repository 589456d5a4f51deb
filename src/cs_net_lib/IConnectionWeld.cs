using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

using Tekla.Structures.Datatype;
using Tekla.Structures.Filtering;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using T3D = Tekla.Structures.Geometry3d;

namespace cs_net_lib
{
 /// <summary>
 /// Implemented by connection components so callers can read their welds without knowing the
 /// concrete connection type.
 /// </summary>
 public interface IConnectionWeld
    {
        List<Connection.weldStructureData> GetWeldStructureList();
    }
}
