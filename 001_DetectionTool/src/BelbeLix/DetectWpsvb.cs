/*
 * Declares the public class DetectWpsvb, which has no members.
 */
using Microsoft.Win32;

namespace BelbeLix
{
    public class DetectWpsvb
    {
       
    }
}
