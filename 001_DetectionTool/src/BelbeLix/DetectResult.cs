/*
 * Holds the outcome of one detection pass: .NET Framework version flags, Office interop assembly
 * and VSTO runtime flags, Office version, service pack and bitness, Office edition flags, and
 * FFCell install and registry state. The constructor sets every flag false, both strings empty and
 * officeBits 0, a value outside the 32 or 64 noted beside that field.
 */
using Microsoft.Win32;

namespace BelbeLix 
{
    public class DetectResult
    {
        public DetectResult()
        {
            isDetected = false;

            hasNet20 = false;
            hasNet35 = false;
            hasNet40 = false;
            hasNet45Plush = false;

            hasPIA2007 = false;
            hasPIA2010 = false;

            hasVSTOR = false;

            officeVer = "";
            officeSP = "";

            officeBits = 0;

            isOfficeGreen = false;

            isOfficeStudentVer = false;
            isOfficeFull = false;

            isFFCellInstalled = false;
            isFFCellRegOK = false;
        }

        public bool isDetected;

        public bool hasNet20;
        public bool hasNet35;
        public bool hasNet40;
        public bool hasNet45Plush;

        public bool hasPIA2007;
        public bool hasPIA2010;

        public bool hasVSTOR;

        public string officeVer; //14.0  15.0 16.0
        public string officeSP; //SP1,SP2,SP3
        public int officeBits;//32 64

        //是否绿色版
        public bool isOfficeGreen;

        //是否学生版
        public bool isOfficeStudentVer;

        //是否全功能版
        public bool isOfficeFull;

        //ffcell是否已安装
        public bool isFFCellInstalled;

        //注册表项是否OK
        public bool isFFCellRegOK;
    }
}
