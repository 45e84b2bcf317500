using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace NorvoBex
{
    /// <summary>
    /// Mirrors the native 8-byte IDE register block. Pack = 1 keeps the fields byte-adjacent, so
    /// the offsets match the driver's layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IdeRegs
    {
        public byte bFeaturesReg;     // Used for specifying SMART "commands".

        public byte bSectorCountReg;  // IDE sector count register

        public byte bSectorNumberReg; // IDE sector number register

        public byte bCylLowReg;       // IDE low order cylinder value

        public byte bCylHighReg;      // IDE high order cylinder value

        public byte bDriveHeadReg;    // IDE drive/head register

        public byte bCommandReg;      // Actual IDE command.

        public byte bReserved;        // reserved for future use.  Must be zero.
    }


    /// <summary>
    /// Input block for the SMART send-command call. Field order and Pack = 1 fix each offset, so
    /// fields must not be reordered or resized.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SendCmdInParams
    {
        public uint cBufferSize;          // Buffer size in bytes

        public IdeRegs irDriveRegs;       // Structure with drive register values.

        public byte bDriveNumber;           // Physical drive number to send 
        // command to (0,1,2,3).

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] bReserved; // Reserved for future expansion.

        /// <summary>
        /// ByValArray marshals these inline as exactly SizeConst elements, not as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] dwReserved; // For future use.

        /// <summary>
        /// Marks where the caller's input bytes begin. Only one byte is declared here.
        /// </summary>
        public byte bBuffer;       // Input buffer.
    }





    /// <summary>
    /// Status block embedded in the output structure. Its marshalled size shifts the offset of the
    /// data that follows it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DriverStatus
    {
        //Error information if bDriverError is  TRUE

        public byte bDriverError;       // Error code from driver, or 0 if no error.

        public byte bIDEStatus;		    // Contents of IDE Error register.
        // Only valid when bDriverError is SMART_IDE_ERROR.

       
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] bReserved; // Reserved for future expansion.
      
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] dwReserved; // Reserved for future expansion.
    }





    //
    // Structure returned by SMART IOCTL for several commands
    //
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SendCmdOutParams
    {
        public uint cBufferSize;          // Size of bBuffer in bytes

        public DriverStatus DriverStatus;  // Driver status structure.

        /// <summary>
        /// The read data starts right after DriverStatus. This struct's total size therefore
        /// depends on the IdSector layout.
        /// </summary>
        public IdSector bBuffer;	       // Buffer of arbitrary length in which to store the data read from the drive.
    }


  

    //
    // Structure returned by SMART get version IOCTL call
    //
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct  GetVersionOutParams
    {
        public byte bVersion;      // Binary driver version.

        public byte bRevision;     // Binary driver revision.

        public byte bReserved;     // Not used.

        /// <summary>
        /// Each set bit stands for one IDE device reported by the driver.
        /// </summary>
        public byte bIDEDeviceMap; // Bit map of IDE devices.

        public uint fCapabilities; // Bit mask of driver capabilities.

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] dwReserved; // For future use.
    }
}
