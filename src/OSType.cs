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
}
