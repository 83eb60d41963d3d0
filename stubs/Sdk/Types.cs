// Stand-in for SSM's plug-in SDK: the common types that SSM and its plug-ins exchange.
using System;

namespace Stw.Ssm.Common.Types
{
    public enum RES_CODE
    {
        NONE,
        BUSY,
        FAIL
    }
}

namespace Stw.Ssm.Common.Types.Units
{
    public class SsmUnit
    {
        public Guid UnitId { get; set; }
        public Guid ParentId { get; set; }
        public string Name { get; set; }
    }

    public class SsmCamera : SsmUnit
    {
    }

    public class SsmDevice : SsmUnit
    {
        public TimeZoneInfo TZInfo { get; set; }
    }
}

namespace Stw.Ssm.Common.Types.Events
{
    public class SsmEvent
    {
    }
}

namespace Stw.Ssm.Common.Types.Media
{
    public class SsmMedia
    {
    }
}
