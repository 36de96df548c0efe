// Stand-in for the PureSpace launcher's window placement, handed to IPSAppCooperator.Startup.
using System.Drawing;
using System.Runtime.Serialization;

namespace daldenia.PureSpace
{
    [DataContract]
    public class WindowBoundsData
    {
        [DataMember]
        public Rectangle Bounds { get; set; }

        [DataMember]
        public bool Maximized { get; set; }
    }
}
