using System;
using System.Management;

namespace Org.Velvador.FileExtensions.ExtensionsInfo
{
    // Windows version numbers      
    // OSPlatform	    OSVersion	OSMajorVersion	OSMinorVersion	
    // Windows 7        1           6               1		
    // Windows Vista	1	        6	            0	
    // Windows Server 2003	1	    5	            2	
    // Windows XP 64-bit Edition	1	5	        2	
    // Windows XP       1	        5	            1	
    // Windows 2000     1	        5	            0	
    // Windows NT 4.0	2	        4	            0	
    // Windows Me       2	        4	            90	
    // Windows 98       2	        4	            10	
    // Windows 95       2	        4	            0	

    /// <summary>
    /// OS types enum.
    /// </summary>
    public enum OSType
    {
        /// <summary>
        /// Windows XP
        /// </summary>
        WINXP,
        /// <summary>
        /// Windows 7
        /// </summary>
        WIN7,
        /// <summary>
        /// Windows Vista
        /// </summary>
        VISTA,
        /// <summary>
        /// Another Windows OS
        /// </summary>
        UNKNOWN
    }

    /// <summary>
    /// OS version support.
    /// </summary>
    public static class OSSupport
    {
        /// <summary>
        /// OS type of the running system, by the Windows version numbers above.
        /// </summary>
        /// <returns>WINXP, VISTA or WIN7, else UNKNOWN</returns>
        public static OSType GetOSType()
        {
            OperatingSystem os = Environment.OSVersion;

            if (os.Platform == PlatformID.Win32NT)
            {
                if (os.Version.Major == 5 && (os.Version.Minor == 1 || os.Version.Minor == 2))
                {
                    return OSType.WINXP;
                }
                if (os.Version.Major == 6 && os.Version.Minor == 0)
                {
                    return OSType.VISTA;
                }
                if (os.Version.Major == 6 && os.Version.Minor == 1)
                {
                    return OSType.WIN7;
                }
            }

            return OSType.UNKNOWN;
        }
    }
}
