using System.Runtime.InteropServices;

namespace NorvoBex
{
    /// <summary>
    /// The 512-byte sector an ATA IDENTIFY command returns (SendCmdOutParams.bBuffer).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IdSector
    {
        /// <summary>
        /// Pack = 1 and this field order must match the IDENTIFY words one for one: these are words
        /// 0 to 6.
        /// </summary>
        public ushort wGenConfig, wNumCyls, wReserved, wNumHeads, wBytesPerTrack, wBytesPerSector, wSectorsPerTrack;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ushort[] wVendorUnique;
        /// <summary>
        /// Words 10 to 19; ATA strings hold two characters per word, high byte first.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] sSerialNumber;
        public ushort wBufferType, wBufferSize, wECCSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] sFirmwareRev;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public byte[] sModelNumber;
        /// <summary>
        /// Words 47 to 56, directly after the 40-byte model number (words 27 to 46).
        /// </summary>
        public ushort wMoreVendorUnique, wDoubleWordIO, wCapabilities, wReserved1, wPIOTiming, wDMATiming,
            wBS, wNumCurrentCyls, wNumCurrentHeads, wNumCurrentSectorsPerTrack;
        public uint ulCurrentSectorCapacity;
        public ushort wMultSectorStuff;
        /// <summary>
        /// Words 60 to 61 hold the LBA sector count.
        /// </summary>
        public uint ulTotalAddressableSectors;
        public ushort wSingleWordDMA, wMultiWordDMA;
        /// <summary>
        /// Words 64 to 127, so the struct maps 128 words, 256 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] bReserved;
    }
}
