/*
 * Loads an XML file into a DataSet by first copying it into a temporary folder and reading the
 * copy. MakeCopy picks a destination name, deleting an older copy with retries through DeleteFile
 * and switching to a new name when that fails. Convert_XML_To_Dataset then replaces PDataSet from
 * whatever path MakeCopy returned. Failures are logged and surface as a false result rather than
 * an exception.
 */
using System;
using System.Data;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using VideoOS.Platform;

namespace BannerDisplay.General
{
    public class CConvertXML
    {
        /// <summary>
        /// Kept on the instance, so a name changed after a failed delete carries over to later
        /// calls.
        /// </summary>
        private string LocalFileName = "XMLFile";
        
        DataSet DsXML = new DataSet();
        public DataSet PDataSet
        {
            get { return DsXML; }
            set { DsXML = value; }
        }

        public bool ProcessFile(string XMLFilePath, string TempFolder)
        {
            // An empty path from MakeCopy fails the existence check and returns false.
            return Convert_XML_To_Dataset(MakeCopy(XMLFilePath, TempFolder));
        }

        private string MakeCopy(string FilePath, string LocalFilePath)
        {
            string dest = "";
            try
            {
                int i = 0;
                //Make Sure the XML File is there
                do
                {
                    // Rebuilt each pass so a renamed LocalFileName takes effect.
                    dest = LocalFilePath + @"\" + LocalFileName + ".xml";
                    i++;
                    if (File.Exists(FilePath))
                    {
                        if (File.Exists(dest))
                        {
                            if (!DeleteFile(dest))
                            {
                                // Appends the attempt number to the growing name: XMLFile, then
                                // XMLFile1, then XMLFile12, XMLFile123.
                                LocalFileName = LocalFileName + i;
                                // Continue in a do-while jumps to the condition, so up to 101
                                // passes run before giving up.
                                continue;
                            }
                        }
                        File.Copy(FilePath, dest);
                        return dest;
                    }
                    else
                    {
                        EnvironmentManager.Instance.Log(false, "CConvertXML.MakeCopy", "Could not Copy XML File", null);
                        EnvironmentManager.Instance.Log(false, "CConvertXML.MakeCopy",
                                                        "Source:" + FilePath + " Dest:" + dest, null);
                        EnvironmentManager.Instance.Log(false, "CConvertXML.MakeCopy", "Does This User Have Permission to this Folder: " + HasWritePermissionOnDir(FilePath),null);
                        // A missing source returns its own path, which then fails the read's
                        // existence check.
                        return FilePath;
                    }
                } while (i <= 100);
                // Reached only after every pass failed to delete an existing copy.
                EnvironmentManager.Instance.Log(false, "CConvertXML.MakeCopy", "ERROR: Over 100 xml Files Locked, Please Re-start Server", null);
                return "";
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(false, "CConvertXML.MakeCopy", ex.Message, null);
                EnvironmentManager.Instance.Log(false, "CConvertXML.MakeCopy", "Source:" + FilePath + "Dest:" + dest, null);
                return "";
            }
        }

        public static bool HasWritePermissionOnDir(string path)
        {
            try
            {
                var writeAllow = false;
                var writeDeny = false;
                var accessControlList = Directory.GetAccessControl(path);
                if (accessControlList == null)
                    return false;
                // Includes explicit and inherited rules, keyed by SID.
                var accessRules = accessControlList.GetAccessRules(true, true,
                                                    typeof(SecurityIdentifier));
                if (accessRules == null)
                    return false;

                foreach (FileSystemAccessRule rule in accessRules)
                {
                    // Only rules granting every Write bit count; a rule with just some of them is
                    // skipped.
                    if ((FileSystemRights.Write & rule.FileSystemRights) != FileSystemRights.Write) continue;

                    switch (rule.AccessControlType)
                    {
                        case AccessControlType.Allow:
                            writeAllow = true;
                            break;
                        case AccessControlType.Deny:
                            writeDeny = true;
                            break;
                    }
                }

                // Any matching deny wins over any allow; no matching rule gives false.
                return writeAllow && !writeDeny;
            }
            catch (Exception)
            {
                // Any failure, such as a missing path or a denied ACL read, reads as no
                // permission.
                return false;
            }
        }

        private bool Convert_XML_To_Dataset(string FilePath)
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    //read file into a new DataSet, so a second call replaces the rows of the first
                    DsXML = new DataSet();
                    // If ReadXml throws, PDataSet is left as the fresh empty DataSet.
                    DsXML.ReadXml(FilePath);
                }
                else
                {
                    EnvironmentManager.Instance.Log(false, "CConvertXML", "XML File not found", null);
                    EnvironmentManager.Instance.Log(false, "CConvertXML: Path = ", FilePath, null);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(false, "CConvertXML.ReadXMLFile", ex.Message, null);
                return false;
            }
        }

        /// <summary>
        /// Returns true when the file no longer exists, and false when it is still locked or
        /// deleting failed otherwise.
        /// </summary>
        private bool DeleteFile(string SourcePath)
        {
            try
            {
                int i = 0;
                do
                {
                    // A file that is absent, or already gone on a retry, counts as deleted.
                    if (File.Exists(SourcePath))
                    {
                        try
                        {
                            File.Delete(SourcePath);
                            break;
                        }
                        catch (IOException ex1)
                        {
                            i++;
                            EnvironmentManager.Instance.Log(false, "CConvertXML.DeleteFile: Will Re-try", ex1.Message,
                                                            null);

                            // Five IOExceptions give up without a last sleep, so about four
                            // seconds of waiting at most.
                            if (i >= 5)
                            {
                                return false;
                            }
                            Thread.Sleep(1000);
                            continue;
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (true);
                return true;
            }
            catch (Exception ex)
            {
                // Errors other than IOException, such as access denied, end retrying at once.
                EnvironmentManager.Instance.Log(false, "CConvertXML.DeleteFile", ex.Message, null);
                return false;
            }
        }
    }
}
