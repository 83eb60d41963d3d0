// Stand-in for SSM's plug-in SDK: the services that SSM hands to its plug-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using Stw.Ssm.Common.Types;
using Stw.Ssm.Common.Types.Units;

namespace Stw.Ssm.Sdk.Extension.Services
{
    public abstract class ExtensionDataService
    {
        public abstract CultureInfo GetCurrentLanguage();

        public abstract List<SsmDevice> GetDevices();
    }

    public abstract class ExtensionMediaService
    {
        public abstract RES_CODE RequestThumbnail(Guid cameraId, DateTime utcTime);

        public abstract RES_CODE GetThumbnailImage(ref Guid cameraId, ref DateTime time, ref byte[] image);
    }
}
