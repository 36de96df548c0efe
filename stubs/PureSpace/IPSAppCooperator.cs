// Stand-in for the PureSpace launcher's plug-in interface; the launcher itself is not part of this project.
using System;

namespace daldenia.PureSpace
{
    public interface IPSAppCooperator
    {
        Guid AppID { get; }
        string Name { get; }
        string ShortName { get; }
        string Description { get; }
        bool IsInstall { get; }
        void Startup(string rootDir, WindowBoundsData wbd);
    }
}
