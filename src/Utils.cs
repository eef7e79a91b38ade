/*
 * Small static helpers: two Windows message numbers, extension extraction from a path, lenient
 * string-to-double conversion used by the update version check, and a WMI lookup that
 * IsAfterInstallRun uses to tell whether this process runs under another account than the desktop
 * user. GetParentUser walks from explorer.exe processes to their parent, to that parent's child
 * processes, to their logon sessions and to the accounts of those sessions.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Security.Principal;

namespace Org.Velvador.FileExtensions.ExtensionsInfo
{
    /// <summary>
    /// Custome utils
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Standard Windows message identifiers: WM_USER is the first number free for private
        /// window messages, and WM_COPYDATA passes a block of data to another window.
        /// </summary>
        public const int WM_USER = 0x400;
        public const int WM_COPYDATA = 0x4A;


        internal static String GetFileExtension(String filePath)
        {
            // Path.GetExtension keeps the leading dot and only the last extension:
            // C:\docs\a.tar.gz gives .gz, then gz. A path with no extension gives an empty string;
            // a null path gives null from GetExtension, and Replace then throws.
            String fileExt = Path.GetExtension(filePath);
            fileExt = fileExt.Replace(".", "");
            return fileExt;
        }

        internal static Double ConvertToDouble(String str)
        {
            double val = double.NaN;
            try
            {
                val = Convert.ToDouble(str);
            }
            catch(Exception e)
            {
                val = double.NaN;
            }
            return val;
        }



        /// <summary>
        /// Return parent user of process
        /// </summary>
        /// <remarks>
        /// Owner of the process
        /// </remarks>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetParentUser(int pid)
        {
            // Each match overwrites parentUser, so the result is the account of the last session
            // enumerated, as DOMAIN\Name, or null when no query finds anything.
            string parentUser = null;

            // Query system for Parent Process of type explorer processes  
            string query = string.Format("select ParentProcessId from win32_process where Name='{0}'", "explorer.exe");

            using (var searcher = new ManagementObjectSearcher(new SelectQuery(query)))
            {
                foreach (ManagementObject result in searcher.Get())
                {
                    // WMI returns ParentProcessId as a boxed uint32, so the cast has to be to
                    // UInt32.
                    UInt32 ppid = (UInt32)result.Properties["ParentProcessId"].Value;

                    // Selects every process started by the same parent as explorer.exe, explorer
                    // itself included.
                    query = string.Format("select Handle from win32_process where ParentProcessId ={0}", ppid);
                    using (var pSearcher = new ManagementObjectSearcher(new SelectQuery(query)))
                    {
                        foreach (ManagementObject pResult in pSearcher.Get())
                        {
                            // Win32_Process.Handle is the process id as a string, which the
                            // associators query uses as its key.
                            String phandle = (String)pResult.Properties["Handle"].Value;

                            // Follows each process to its Win32_LogonSession, whose LogonId then
                            // leads through Win32_LoggedOnUser to an account with Domain and Name.
                            RelatedObjectQuery logonUserQuery = new RelatedObjectQuery("associators of {Win32_Process.Handle=\"" + phandle + "\"}");
                            logonUserQuery.RelatedClass = "Win32_LogonSession";
                            using (var logonUserSearcher = new ManagementObjectSearcher(logonUserQuery))
                            {
                                foreach (ManagementObject sessionResult in logonUserSearcher.Get())
                                {
                                    RelatedObjectQuery userQuery = new RelatedObjectQuery("associators of {Win32_LogonSession.LogonId='" + sessionResult["LogonId"] + "'}");

                                    userQuery.RelationshipClass = "win32_LoggedonUser";
                                    using (var userSearcher = new ManagementObjectSearcher(userQuery))
                                    {
                                        foreach (ManagementObject profileRes in userSearcher.Get())
                                        {
                                            parentUser = string.Format("{0}\\{1}", profileRes["Domain"], profileRes["Name"]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return parentUser;
        }

        public static bool IsAfterInstallRun()
        {
            // check that we are above second instance 
            // that was a result of runas command

            Process p = Process.GetCurrentProcess();
            String parentUser = GetParentUser(p.Id);
            
            String userName = WindowsIdentity.GetCurrent().Name;

            // GetParentUser returns null when no match is found, and that is not taken as another
            // user.
            if (parentUser != null && !parentUser.Equals(userName))
            {
                // The desktop's account differs from the account of this process, so the process
                // was started under other credentials.
                return true;
            }

            return false;
        }
    }
}
