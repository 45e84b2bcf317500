/*
 * SoftItem holds one installed program's display name, version, install location and
 * system-component flag, starting as empty strings and 0. InstalledSoftware declares no members.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;

namespace BelbeLix
{
    public class SoftItem
    {
        public SoftItem()
        {
            DisplayName = "";
            DisplayVersion = "";
            InstallLocation = "";
            SystemComponent = 0;
        }

        //显示的名称  
        public String DisplayName;
        //显示的版值  
        public String DisplayVersion;
        //安装位置  
        public String InstallLocation;
        //是否是系统组件  
        public int SystemComponent;

    }

    public class InstalledSoftware
    {
    }

}
