/*
 * Keeps per-user settings as child elements of a Settings root in an XML file under the user's
 * application data folder. On first use, it moves an older copy there from the program's startup
 * folder. CheckUserSettings loads or creates the file once and caches it in a static XmlDocument.
 * Get and Set then read and change that document, saving the whole file after each change.
 * Connection strings use the same store: they are DES-encrypted on write and decrypted on read,
 * unless they already look like plain text.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace OBUpdater
{
    public static class UserSettingsUtility
    {
        public static readonly string SavePartnerFromManualOrder = "SavePartnerFromManualOrder";
        public static readonly string SavePartnerFromManualOrderFps = "SavePartnerFromManualOrderFps";

        static readonly string FileName = "UserSettings.xml";
        static readonly string SettingsName = "Settings";
        static readonly string FullFileNameOld = Path.Combine(Application.StartupPath, FileName);
        static readonly string FullFileName = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Pexim Solutions\OfficeBanking", FileName);
        /// <summary>
        /// Stays null until a load or create succeeds. Once it is set, the file is never read
        /// again, so outside edits made while running are not seen.
        /// </summary>
        static XmlDocument document = null;

        /// <summary>
        /// Returns false after tracing any error and leaves document null, so the next call tries
        /// again.
        /// </summary>
        static private bool CheckUserSettings()
        {
            if (document != null)
                return true;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FullFileName));
                if (File.Exists(FullFileNameOld))
                {
                    try
                    {
                        // Copy does not overwrite, so if the new file already exists the swallowed
                        // error leaves the old file in place.
                        File.Copy(FullFileNameOld, FullFileName, false);
                        File.Delete(FullFileNameOld);
                    }
                    catch
                    { }
                }
                if (!File.Exists(FullFileName))
                {
                    XmlDocument doc = new XmlDocument();
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);          
                    //Add the new node to the document.
                    doc.AppendChild(xmldecl);
                    XmlElement root = doc.CreateElement(SettingsName);
                    doc.AppendChild(root); 
                    doc.Save(FullFileName);
                    document = doc;
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(FullFileName);
                    document = doc;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        static public string Get(string key, string defaultValue)
        {
            return Get(key, defaultValue, false);
        }

        /// <summary>
        /// Only direct children of the root are searched, and the first element whose name equals
        /// key wins. A key that is not found is appended with the default as its text and the file
        /// is saved, so reading can also write.
        /// </summary>
        static public string Get(string key, string defaultValue, bool getOuterXml)
        {
            if (!CheckUserSettings())
                return defaultValue;

            XmlNodeList xmlNodeList = document.SelectNodes("/" + SettingsName);
            XmlNode rootNode = xmlNodeList.Count > 0 ? xmlNodeList[0] : null;
            if (rootNode == null)
                return defaultValue;

            XmlNodeList childNodeList = rootNode.HasChildNodes ? rootNode.ChildNodes : null;
            if (childNodeList != null)
            {
                foreach (XmlNode item in childNodeList)
                {
                    if (item.Name == key)
                    {
                        if (getOuterXml)
                            return item.OuterXml;
                        else
                            return item.InnerText;
                    }
                }
            }

            XmlElement xmlElement = document.CreateElement(key);
            xmlElement.InnerText = defaultValue;
            rootNode.AppendChild(xmlElement);
            document.Save(FullFileName);
            return defaultValue;
        }

        /// <summary>
        /// Overwrites the first matching child's text or appends a new element, then saves. It
        /// returns false only when loading fails or the root is missing; save errors are not
        /// caught.
        /// </summary>
        static public bool Set(string key, string newValue)
        {
            if (!CheckUserSettings())
                return false;

             XmlNodeList xmlNodeList = document.SelectNodes("/" + SettingsName);
             XmlNode rootNode = xmlNodeList.Count > 0 ? xmlNodeList[0] : null;
             if (rootNode == null)
                 return false;

             XmlNodeList childNodeList = rootNode.HasChildNodes ? rootNode.ChildNodes : null;

             bool isFinded = false;
             if (childNodeList != null)
             {
                 foreach (XmlNode item in childNodeList)
                 {
                     if (item.Name == key)
                     {
                         item.InnerText = newValue;
                         isFinded = true;
                         break;
                     }
                 }
             }

             if (!isFinded)
             {
                 XmlElement xmlElement = document.CreateElement(key);
                 xmlElement.InnerText = newValue;
                 rootNode.AppendChild(xmlElement);
             }

             document.Save(FullFileName);
             return true;
        }

        /// <summary>
        /// Values containing data, password or user id in any case are returned unchanged as plain
        /// connection strings; anything else goes through Decrypt. An empty or missing value comes
        /// back empty, because Decrypt catches its own exception.
        /// </summary>
        public static string GetConnectionString()
        {
            string connString = Get("ConnectionString", "");
            string lower = connString.ToLower();
            
            if (lower.Contains("data") || lower.Contains("password") || lower.Contains("user id"))
                return connString;
            else
                return Decrypt(connString);
        }

        public static bool SetConnectionString(string connString)
        {
            // Encrypt throws ArgumentNullException for a null or empty string, so an empty
            // connection string cannot be stored this way.
            return Set("ConnectionString", Encrypt(connString));
        }

        /// <summary>
        /// The same array is both DES key and IV in Encrypt and Decrypt.
        /// </summary>
        private static byte[] bytes = Encoding.ASCII.GetBytes("CHANGEME");

        /// <summary>
        /// Writes UTF-8 text through a CryptoStream into memory and returns the ciphertext as
        /// Base64. For example, five ASCII characters give five bytes, which padding fills to one
        /// eight-byte block, or twelve Base64 characters.
        /// </summary>
        private static string Encrypt(string originalString)
        {
            if (String.IsNullOrEmpty(originalString))
            {
                throw new ArgumentNullException("The string which needs to be encrypted can not be null.");
            }
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(bytes, bytes), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(cryptoStream);
            writer.Write(originalString);
            writer.Flush();
            // FlushFinalBlock writes the padded last block; without it the output would be cut
            // short.
            cryptoStream.FlushFinalBlock();
            writer.Flush();
            // GetBuffer may be longer than the data, so only Length bytes are encoded.
            return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
        }

        private static string Decrypt(string cryptedString)
        {
            try
            {
                if (String.IsNullOrEmpty(cryptedString))
                {
                    throw new ArgumentNullException("The string which needs to be decrypted can not be null.");
                }
                DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
                MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(cryptedString));
                CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(bytes, bytes), CryptoStreamMode.Read);
                StreamReader reader = new StreamReader(cryptoStream);
                return reader.ReadToEnd();
            }
            catch
            {
                return cryptedString;
            }
        }
    }
}
